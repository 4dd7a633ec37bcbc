namespace DispManager.Components.Excel
{
    /// <summary>
    /// A Simple class which represents a row in the address table
    /// </summary>
    public class MyAddress
    {
        /// <summary>
        /// Both values come from the cells as strings; an empty cell gives an empty string.
        /// </summary>
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }//MyAddress
}
