using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Data;
using System.IO;

namespace DispManager.Components.Excel
{
    /// <summary>
    /// This class implements simple access to MSExcel Sheets
    /// </summary>
    public class ExcelReader
    {
        /// <summary>
        /// HDR controls whether the first row holds column names, and IMEX=1 reads mixed columns as
        /// text. The ACE 12.0 provider must be installed.
        /// </summary>
        private readonly string _xlsxConnectionPattern = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=\"Excel 12.0 Xml;HDR={1};IMEX={2}\";";
        private readonly string _selectRangePattern = "select * from [{0}{1}:{2}]";
        private readonly string _selectPattern = "select * from [{0}]";
        private string _filePath = "";

        public ExcelReader()
        {
            // Unlike CyclicExcelReader, a standalone reader assumes a header row by default.
            FirstRowColumnNames = true;
            TreatingDataAsText = false;
        }//ExcelReader
        
        /// <summary>
        /// ConnectionString Helper for Xlsx
        /// </summary>
        public string ConnectionString
        {
            get
            {
                string hdr = FirstRowColumnNames ? "YES" : "NO";
                string imex = TreatingDataAsText ? "1" : "0";
                string conn = string.Format(_xlsxConnectionPattern, FilePath, hdr, imex);
                return conn;
            } //get
        }//ConnectionString

        /// <summary>
        /// FilePath of the data file we should read
        /// </summary>
        public string FilePath 
        {
            get { return _filePath; }
            set 
            {
                //precond
                if(value == null)
                {
                    throw new ArgumentNullException();
                }
                if (!File.Exists(value))
                {
                    throw new FileNotFoundException();
                }
                _filePath = value; 
            }
        }
        
        /// <summary>
        /// Are the first columns column names?
        /// </summary>
        public bool FirstRowColumnNames { get; set; }
        
        /// <summary>
        /// Are all values treated as text?
        /// </summary>
        public bool TreatingDataAsText { get; set; }

        /// <summary>
        /// Read the specified tables into a DataSet
        /// </summary>
        /// <param name="tableNames">Names of the List or One</param>
        /// <param name="tableRange">Ranges In Excel Terms to read</param>
        /// <returns>A DataSet readed from the file.</returns>
        public DataSet ReadData(string[] tableNames, TableRange[] tableRange)
        {
            if (tableNames == null)
            {
                throw new ArgumentNullException("tableNames");
            }
            DataSet ds = new DataSet();
            string selectCommand = string.Empty;
            OleDbDataAdapter ad = null;
            try
            {
                for (int i = 0; i < tableNames.Length; i++)
                {
                    // Names are placed inside square brackets in the select text, so brackets are
                    // rejected to stop a name from closing the identifier early.
                    CheckIdentifier(tableNames[i]);
                    // Ranges are matched to tables by index. A missing, short or null range array
                    // entry means the whole sheet is read.
                    if (tableRange != null && tableRange.Length > i && tableRange[i] != null)
                    {
                        CheckIdentifier(tableRange[i].StartCell);
                        CheckIdentifier(tableRange[i].StopCell);
                        // Example: table "Sheet1$" with the range A1 to C10 gives "select * from
                        // [Sheet1$A1:C10]".
                        selectCommand = string.Format(_selectRangePattern, tableNames[i], tableRange[i].StartCell, tableRange[i].StopCell);
                    }
                    else
                    {
                        selectCommand = string.Format(_selectPattern, tableNames[i]);
                    }
                    ad = new OleDbDataAdapter(selectCommand, ConnectionString);
                    // The adapter's default table "Table" is mapped to the sheet name, so every
                    // sheet becomes its own DataTable named after the sheet.
                    ad.TableMappings.Add("Table", tableNames[i]);
                    ad.Fill(ds);
                    // Each adapter is disposed inside the loop; the finally block only catches the
                    // last one or one that threw, and disposing twice has no extra effect.
                    ad.Dispose();
                }//for
                return ds;
            }
            finally
            {
                if (ad != null)
                {
                    ad.Dispose();
                }
            }
        }//ReadData

        /// <summary>
        /// Rejects names which could leave the bracketed identifier of the select command
        /// </summary>
        /// <exception cref="T:System.ArgumentException">if value contains brackets</exception>
        private static void CheckIdentifier(string value)
        {
            if (value != null && value.IndexOfAny(new char[] { '[', ']' }) >= 0)
            {
                throw new ArgumentException("Invalid Chars");
            }
        }//CheckIdentifier

        /// <summary>
        /// Try to get Table Names out of xlsx, 
        /// This helper is necessary because we dont know which or how many tables
        /// we have in the excel file
        /// </summary>
        public string[] GetTableNames()
        {
            OleDbConnection con = null;
            DataTable tab = null;
            try
            {
                con = new OleDbConnection(ConnectionString);
                con.Open();
                // The schema table lists sheets and named ranges; sheet names usually end with
                // '$'.
                tab = con.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);

                if (tab == null)
                {
                    return null;
                }

                var columnData = new List<string>();

                foreach (DataRow row in tab.Rows)
                {
                    columnData.Add(row["TABLE_NAME"].ToString());
                }
                return columnData.ToArray();
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
                if (tab != null)
                {
                    tab.Dispose();
                }
            }
        }//GetTableNames

        /// <summary>
        /// A Print Helper for Debugging and Demonstration purpose
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException">if ds == null</exception>
        public static void PrintDataSet(DataSet ds)
        {
            // This method writes to the console, so it only shows output in console hosts.
            if (ds == null)
            {
                throw new ArgumentNullException();
            }

            Console.WriteLine("TabCount: {0}", ds.Tables.Count);
            for (int t = 0; t < ds.Tables.Count; t++)
            {
                Console.WriteLine("TabName: {0}; TabCols: {1}; TabRows: {2}", ds.Tables[t].TableName, ds.Tables[t].Columns.Count, ds.Tables[t].Rows.Count);
                for (int c = 0; c < ds.Tables[t].Columns.Count; c++)
                {
                    Console.Write("{0};", ds.Tables[t].Columns[c].ColumnName);
                }
                Console.Write("\r\n");
                Console.WriteLine("---------------------------------------------");
                for (int r = 0; r < ds.Tables[t].Rows.Count; r++)
                {
                    for (int c = 0; c < ds.Tables[t].Columns.Count; c++)
                    {
                        Console.Write("{0};", ds.Tables[t].Rows[r][c]);
                    }
                    Console.WriteLine("");
                }
                Console.WriteLine("");
            }//for
        }//PrintDataSet
    }//ExcelReader
}
