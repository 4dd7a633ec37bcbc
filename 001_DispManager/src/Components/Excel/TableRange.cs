namespace DispManager.Components.Excel
{
    /// <summary>
    /// Bounds of an Excel range used in the select command. StopCell may be a column only, for
    /// example B.
    /// </summary>
    public class TableRange
    {
        /// <summary>
        /// Excel Cell name to start reading with, for Example A1
        /// </summary>
        public string StartCell { get; set; }

        /// <summary>
        /// Excel Cell name to stop reading with, for Example Z99 or B
        /// </summary>
        public string StopCell { get; set; }

    }//TableRange
}
