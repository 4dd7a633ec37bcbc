using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace DispManager.Components.Excel
{
    /// <summary>
    /// A class which parses the excel table as an address table 
    /// to a more useful structure for our application
    /// </summary>
    public class MyAddressTableParser
    {
        /// <summary>
        /// AddressTable and the column names must be set before ParseDataSet is called.
        /// </summary>
        public MyAddressTableParser()
        {
        }//MyAddressTableParser

        /// <summary>
        /// Tablename for the address table
        /// </summary>
        public string AddressTable { get; set; }

        /// <summary>
        /// Columnname for FirstName
        /// </summary>
        public string FirstNameColumn { get; set; }
        
        /// <summary>
        /// Columnname for LastName
        /// </summary>
        public string LastNameColumn { get; set; }
        
        /// <summary>
        /// Parses the supplied DataSet and returns a more useful structure for 
        /// addresses.
        /// </summary>
        /// <exception cref="T:System.ArgumentException">If Table not found</exception>
        public MyAddress[] ParseDataSet(DataSet ds)
        {
            if (ds == null)
            {
                throw new ArgumentNullException();
            }
            List<MyAddress> addrList = new List<MyAddress>();

            // The table is found by name, so AddressTable must match the sheet name used in the
            // reader's table mapping.
            DataTable table = ds.Tables[AddressTable];

            if (table == null)
            {
                throw new ArgumentException(string.Format("Table '{0}' not found.", AddressTable));
            }
            //ok, our table was found
            string firstname, lastname;
            for (int r = 0; r < table.Rows.Count; r++)
            {
                DataRow row = table.Rows[r];
                
                // A missing column name makes the DataRow indexer throw ArgumentException. DBNull
                // values become empty strings.
                firstname = row[FirstNameColumn].ToString();
                lastname = row[LastNameColumn].ToString();

                MyAddress ma = new MyAddress(){ FirstName = firstname, LastName = lastname };
                addrList.Add(ma);
            }
            return addrList.ToArray(); 
        }//ParseDataSet

    }//MyAddressTableParser
}
