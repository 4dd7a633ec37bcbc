namespace DispManager.Dialogs
{
  using System;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  

  public partial class BroadcastDisplaysDlg
  {
    private Data.BroadcastDisplaysData  _myData = new Data.BroadcastDisplaysData();


    public BroadcastDisplaysDlg()
    {
      InitializeComponent();

      // The bindings for the display and client views resolve against this data object.
      DataContext = _myData;
    }
    // *********************************************************************
    //
    public bool EnableCancelBtn
    {
      // Always true; there is no state in which Cancel is disabled.
      get { return true; }
    }
    // *********************************************************************
    /// <summary>
    /// Adds an item to the list box with available broadcast displays.
    /// </summary>
    //
    // *********************************************************************
    //
    public void AddBroadcastDisplay (Data.BroadcastDisplayItem broadcastDisp)
    {
      // Null items are rejected before they reach the bound collection.
      if (broadcastDisp == null)
      {
        throw new ArgumentNullException("broadcastDisp");
      }
      _myData.BroadcastDisplays.Add (broadcastDisp);
    }
    // *********************************************************************
    /// <summary>
    /// Adds an item to the list box with available broadcast clients.
    /// </summary>
    //
    // *********************************************************************
    //
    public void AddBroadcastClient (Data.BroadcastClientItem broadcastClient)
    {
      if (broadcastClient == null)
      {
        throw new ArgumentNullException("broadcastClient");
      }
      _myData.BroadcastClients.Add (broadcastClient);
    }
    // *********************************************************************
    /// <summary>
    /// get the list of all selected broadcast clients
    /// </summary>
    //
    // *********************************************************************
    //
    public List<Data.BroadcastClientItem> GetBroadcastClients()
    {
      // Returns the live collection rather than a copy, so changes by the caller affect the
      // dialog's data.
      return _myData.BroadcastClients;
    }
    // *********************************************************************
    /// <summary>
    /// initialize window.
    /// </summary>
    //
    // *********************************************************************
    //
    private void Window_Loaded (object sender, RoutedEventArgs e)
    {
      // Data setup runs on Loaded, after the caller has been able to add displays and clients
      // through the Add methods.
      _myData.Init();
    }
    
    private void HandleOkCommandCanExecute (object sender,
      CanExecuteRoutedEventArgs e)
    {
        // OK is always available; no selection is required to close with true.
        e.CanExecute = true;
    }

    private void HandleOkCommandExecuted (object sender, 
      ExecutedRoutedEventArgs e)
    {
      // Setting DialogResult closes the window; this only works when it was opened with
      // ShowDialog.
      DialogResult = true;
    }
    
    private void HandleCancelCommandCanExecute (object sender, 
      CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    private void HandleCancelCommandExecuted (object sender,
      ExecutedRoutedEventArgs e)
    {
      DialogResult = false;
    }
    // *********************************************************************
    /// <summary>
    /// brings all items from availableClients into currentClients 
    /// </summary>
    //
    // *********************************************************************
    //
    private void btnAddBroadcast_Click(object sender, RoutedEventArgs e)
    {
      // Moving items between the two lists is left entirely to the data object.
      _myData.AvailableClientToCurrentClient();
    }
    // *********************************************************************
    /// <summary>
    /// brings all items from currentClients to availableClients 
    /// </summary>
    //
    // *********************************************************************
    //
    private void btnRemoveBroadcast_Click(object sender, RoutedEventArgs e)
    {
      _myData.CurrentClientToAvailableClient();
    }

    private void btnAddAllBroadcast_Click(object sender, RoutedEventArgs e)
    {
      _myData.AllToCurrentClient();
    }

    private void btnRemoveAllBroadcast_Click(object sender, RoutedEventArgs e)
    {
      _myData.AllToAvailableClient();
    }


  } //class BroadcastDisplaysDlg
} //namespace DispManager.Dialogs
