/*
 * Loads an Excel workbook and lets the user pick one sheet and two of its columns, then pairs the
 * values of those columns row by row into DataItems. RequestData and RequestDataAsync clear the
 * old results, call ReadExcelData to fill _tableNames and _dataSet, and then call UpdateTables.
 * Picking a table or column moves the current item of a collection view, and its CurrentChanged
 * handler continues the chain. A table change rebuilds both column lists through
 * UpdateColumnSource, and a column change fills one value slot of every row through
 * UpdateTableItems. The shared _dataSet must be loaded before any view gets a current item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using DispManager.Components.Excel;
using DispManager.ViewModel;

namespace DispManager.Dialogs.Data
{
    public class ExcelDataSourceData : DlgDataBase
    {
        #region Fields

        private double _ctrlOpacity = 1.0;
        private string _excelFile = "";
        private DataSet _dataSet = null;
        private List<DataItem> _dataItems = new List<DataItem>();
        /// <summary>
        /// Sheet names from the last read; ReadExcelData sets them, UpdateTables consumes them.
        /// </summary>
        private string[] _tableNames = null;
        /// <summary>
        /// Row pairs being built for the current table; null means they must be rebuilt from the
        /// first row.
        /// </summary>
        private List<DataItem> _tableItems = null;
        /// <summary>
        /// Fallback selections, used by the name getters only while the matching view has no
        /// current item.
        /// </summary>
        private string _tableName = "";
        private string _colName1 = "";
        private string _colName2 = "";
        private ICollectionView _tablesView = null;
        private ICollectionView _colSource1View = null;
        private ICollectionView _colSource2View = null;
        private bool _showWaitOverlay = false;
        private ICommand _browseFileCmd = null;
        #endregion 

        #region Construction

        /// <summary>
        /// Each collection gets its default view so that the selection lives in the view, which is
        /// shared with bound controls, and CurrentChanged drives the reload chain.
        /// </summary>
        public ExcelDataSourceData()
        {
            Tables = new System.Collections.ObjectModel.ObservableCollection<string>();
            _tablesView = CollectionViewSource.GetDefaultView(Tables);
            _tablesView.CurrentChanged += HandleTablesViewCurrentChanged;

            ColumnSource1 = new System.Collections.ObjectModel.ObservableCollection<string>();
            _colSource1View = CollectionViewSource.GetDefaultView(ColumnSource1);
            _colSource1View.CurrentChanged += HandleColSource1ViewCurrentChanged;

            ColumnSource2 = new System.Collections.ObjectModel.ObservableCollection<string>();
            _colSource2View = CollectionViewSource.GetDefaultView(ColumnSource2);
            _colSource2View.CurrentChanged += HandleColSource2ViewCurrentChanged;
        }
        #endregion

        #region Public Properties

        public string ExcelFile
        {
            get { return _excelFile;  }
            set
            {
                if (value != _excelFile)
                {
                    _excelFile = value;
                    RaisePropertyChanged("ExcelFile");
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> Tables { get; private set; }
        public System.Collections.ObjectModel.ObservableCollection<string> ColumnSource1 { get; private set; }
        public System.Collections.ObjectModel.ObservableCollection<string> ColumnSource2 { get; private set; }

        /// <summary>
        /// Null is rejected, and notification fires only when the reference changes, not when the
        /// list's contents change.
        /// </summary>
        public List<DataItem> DataItems
        { 
            get { return _dataItems; }
            set
            {
                if(value == null)
                {
                    throw new ArgumentNullException();
                }
                if (value != _dataItems)
                {
                    _dataItems = value; 
                    RaisePropertyChanged("DataItems");
                }
            }
        }

        public double CtrlOpacity 
        { 
            get { return _ctrlOpacity; }
            set
            {
                if (value != _ctrlOpacity)
                {
                    _ctrlOpacity = value;
                    RaisePropertyChanged("CtrlOpacity");
                }
            }
        }

        public bool ShowWaitOverlay
        {
            get { return _showWaitOverlay; }
            set
            {
                if (value != _showWaitOverlay)
                {
                    _showWaitOverlay = value;
                    RaisePropertyChanged("ShowWaitOverlay");
                }
            }
        }

        /// <summary>
        /// Returns the table selected in the view, or the stored name when nothing is selected yet,
        /// for example before the first load. Setting it only stores the fallback and does not move
        /// the view.
        /// </summary>
        public string TableName 
        {
            get { return _tablesView.CurrentItem == null ? _tableName : (string)_tablesView.CurrentItem; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _tableName = value;
            } 
        }

        public string ColumnName1
        {
            // Same rule as TableName, for the first column list.
            get { return _colSource1View.CurrentItem == null ? _colName1 : (string)_colSource1View.CurrentItem; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _colName1 = value;
            }
        }

        public string ColumnName2
        {
            // Same rule as TableName, for the second column list.
            get { return _colSource2View.CurrentItem == null ? _colName2 : (string)_colSource2View.CurrentItem; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _colName2 = value;
            }
        } 

        #endregion

        #region Commands

        public ICommand BrowseFileCmd
        {
            get
            {
                if (_browseFileCmd == null)
                {
                    _browseFileCmd = new RelayCommand(BrowseFile, () => { return true; });
                }
                return _browseFileCmd;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Synchronous load on the calling thread. Only OleDb and file-not-found errors are shown
        /// to the user; other exceptions propagate. An empty path returns before anything is
        /// cleared.
        /// </summary>
        public void RequestData()
        {
            if (ExcelFile == string.Empty) { return; }

            try
            {
                Tables.Clear();
                ColumnSource1.Clear();
                ColumnSource2.Clear();
                // A new list rather than Clear, so the setter sees a different reference and
                // raises the change.
                DataItems = new List<DataItem>();
                _tableItems = null;
                ReadExcelData();
                UpdateTables();
            }
            catch (OleDbException e)
            {
                MessageBox.Show(
                    string.Format("Fehler beim lesen der Excel Datei!\r\n{0}\r\n{1}", ExcelFile, e.Message),
                    App.Resx.GetString("appName"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show(
                    string.Format("Die Datei\r\n{0}\r\nkonnte nicht gefunden werden.", ExcelFile),
                    App.Resx.GetString("appName"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Same load as RequestData, but the workbook is read on a thread-pool task while the wait
        /// overlay is shown. This must be called on a thread with a synchronization context, such
        /// as the UI thread, because the continuation is scheduled there.
        /// </summary>
        public void RequestDataAsync()
        {
            if (ExcelFile == string.Empty) { return; }

            Tables.Clear();
            ColumnSource1.Clear();
            ColumnSource2.Clear();
            DataItems = new List<DataItem>();
            _tableItems = null;

            ShowWaitOverlay = true;

            Task readTask = new Task(ReadExcelData);
            readTask.Start();
            // The continuation runs on the captured UI context, so UpdateTables and the message
            // boxes may touch bound collections and windows. It reads _tableNames and _dataSet
            // only after the read task has finished.
            readTask.ContinueWith(task => 
                {
                    try
                    {
                        // Rethrows any fault of the read as an AggregateException; the task has
                        // already completed, so this does not block.
                        task.Wait();
                        UpdateTables();
                    }
                    catch(AggregateException ae)
                    {
                        // Each inner exception gets its own message box. Every branch returns
                        // true, so all of them count as handled and nothing is rethrown.
                        ae.Handle(e =>
                            {
                                if (e is OleDbException)
                                {
                                    MessageBox.Show(
                                        string.Format("Fehler beim lesen der Excel Datei!\r\n{0}\r\n{1}", ExcelFile, e.Message),
                                        App.Resx.GetString("appName"),
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Hand);
                                    return true;
                                }
                                else if (e is FileNotFoundException)
                                {
                                    MessageBox.Show(
                                        string.Format("Die Datei\r\n{0}\r\nkonnte nicht gefunden werden.", ExcelFile),
                                        App.Resx.GetString("appName"),
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Hand);
                                    return true;
                                }
                                else
                                {
                                    MessageBox.Show(
                                        e.Message,
                                        App.Resx.GetString("appName"),
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Hand);
                                    return true;
                                }
                            });
                    }
                    finally
                    {
                        // Runs on success and on failure, so the overlay never stays up after a
                        // load.
                        ShowWaitOverlay = false;
                    }
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// A different sheet invalidates the row pairs built so far, so that rows of two tables
        /// never mix. Both column lists are then refilled from the new sheet.
        /// </summary>
        private void HandleTablesViewCurrentChanged(object sender, EventArgs e)
        {
            _tableItems = null;
            UpdateColumnSource(1);
            UpdateColumnSource(2);
        }

        /// <summary>
        /// Ignores the null current item that occurs while the list is cleared or empty.
        /// </summary>
        private void HandleColSource1ViewCurrentChanged(object sender, EventArgs e)
        {
            if (_colSource1View.CurrentItem == null) { return; }
            string colName = _colSource1View.CurrentItem as string;
            UpdateTableItems(1, colName);
        }

        private void HandleColSource2ViewCurrentChanged(object sender, EventArgs e)
        {
            if (_colSource2View.CurrentItem == null) { return; }
            string colName = _colSource2View.CurrentItem as string;
            UpdateTableItems(2, colName);
        }
        #endregion

        #region Private 

        /// <summary>
        /// Only .xlsx files can be chosen; confirming the dialog starts an asynchronous load
        /// immediately.
        /// </summary>
        private void BrowseFile()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Excel Fliles (*.xlsx)|*.xlsx";
            if (dlg.ShowDialog() == true)
            {
                ExcelFile = dlg.FileName;
                RequestDataAsync();
            }
        }

        /// <summary>
        /// Reads all sheets, treating the first row as column names and every cell as text. It
        /// writes only the two shared fields, which the caller reads afterwards.
        /// </summary>
        private void ReadExcelData() // Executed within background thread
        {
            var reader = new ExcelReader();
            reader.FilePath = ExcelFile;
            reader.FirstRowColumnNames = true;
            reader.TreatingDataAsText = true;
            _tableNames = reader.GetTableNames();
            _dataSet = reader.ReadData(_tableNames, null);
        }

        /// <summary>
        /// Does nothing before a successful read. Otherwise it keeps the previous sheet selection
        /// when that name still exists and falls back to the first sheet.
        /// </summary>
        private void UpdateTables()
        {
            if (_tableNames == null) { return; }

            Tables.Clear();
            for (int i = 0; i < _tableNames.Length; i++)
            {
                Tables.Add(_tableNames[i]);
            }
            if (_tablesView.Contains(TableName))
            {
                _tablesView.MoveCurrentTo(TableName);
            }
            else
            {
                _tablesView.MoveCurrentToFirst();
                // Copies the sheet that is now current into the fallback field, so the choice
                // survives when the view later has no current item.
                TableName = TableName;
            }
        }

        /// <summary>
        /// Refills column list 1 or 2 with the column names of the selected sheet and keeps the
        /// earlier column choice when present, otherwise the first column. Any index other than 1
        /// or 2 throws.
        /// </summary>
        private void UpdateColumnSource(int index)
        {
            if (_tablesView.CurrentItem == null) { return; }
            string tableName = _tablesView.CurrentItem as string;

            ObservableCollection<string> colSource;
            ICollectionView colSourceView;

            if (index == 1)
            {
                colSource = ColumnSource1;
                colSourceView = _colSource1View;
            }
            else if (index == 2)
            {
                colSource = ColumnSource2;
                colSourceView = _colSource2View;
            }
            else
            {
                throw new InvalidOperationException("Unkown Column Source");
            }

            colSource.Clear();
            // Looks the sheet up by name in the DataSet loaded by ReadExcelData.
            DataTable dtable = _dataSet.Tables[tableName];
            for (int i = 0; i < dtable.Columns.Count; i++)
            {
                colSource.Add(dtable.Columns[i].ColumnName);
            }

            if (index == 1)
            {
                if (colSourceView.Contains(ColumnName1))
                {
                    colSourceView.MoveCurrentTo(ColumnName1);
                }
                else
                {
                    colSourceView.MoveCurrentToFirst();
                    // Stores the column that is now current as the fallback, as in UpdateTables.
                    ColumnName1 = ColumnName1;
                }
            }
            else if (index == 2)
            {
                if (colSourceView.Contains(ColumnName2))
                {
                    colSourceView.MoveCurrentTo(ColumnName2);
                }
                else
                {
                    colSourceView.MoveCurrentToFirst();
                    ColumnName2 = ColumnName2;
                }
            }
            else
            {
                throw new InvalidOperationException("Unkown Column Source");
            }
        }

        /// <summary>
        /// Writes the chosen column's cell text into Value1 or Value2 of each row pair, reusing
        /// existing pairs by row position. For example, with 3 rows, choosing column A gives three
        /// items with only Value1 set, and choosing column B then fills Value2 of those same three
        /// items.
        /// </summary>
        private void UpdateTableItems(int index, string colName)
        {
            if (_tablesView.CurrentItem == null) { return; }

            string tableName = _tablesView.CurrentItem as string;
            if (_tableItems == null) { _tableItems = new List<DataItem>(); }

            DataTable dtable = _dataSet.Tables[tableName];
            for (int i = 0; i < dtable.Rows.Count; i++)
            {
                // Every cell is turned into a string here, so DataItem holds text only.
                string value = dtable.Rows[i][colName].ToString();
                DataItem item = null;
                if (i < _tableItems.Count) 
                { 
                    item = _tableItems[i];
                }
                else
                {
                    item = new DataItem();
                    _tableItems.Add(item);
                }

                if (index == 1)
                {
                    item.Value1 = value;
                }
                else if (index == 2)
                {
                    item.Value2 = value;
                }
                else
                {
                    throw new InvalidOperationException("No DataItem Value for index!");
                }
            }
            // _tableItems may already be the list held by DataItems, and the setter skips the same
            // reference. Assigning an empty list first forces the change notification for the
            // refreshed rows.
            DataItems = new List<DataItem>();
            DataItems = _tableItems;
        }
        #endregion

        #region DataItem

        /// <summary>
        /// One row of the result: Value1 comes from column list 1 and Value2 from column list 2.
        /// </summary>
        public class DataItem
        {
            public string Value1 { get; set; }
            public string Value2 { get; set; }
        }

        #endregion
    }
}
