namespace DispManager.DisplayWizard.Data
{
 using System.Windows;
 using System.Windows.Controls;
 using DispManager.WizardBase;


  // ***********************************************************************
  // ** class NetSettingsData
  // ***********************************************************************
  //
  /// <summary>
  /// This is the data model for the view items of the 'wizard form'. If properties changes, the 
  /// PropertyChanged event will be raised.
  /// </summary>
  //
  // ***********************************************************************
  //
  internal class NetSettingsData: WizardDataBase
  {
    private string _ipAdr;
    private int    _port;


    // *********************************************************************
    //
    public string IpAdr
    {
      get { return _ipAdr; }
      set
      {
        // Equal values return early, so bindings see no PropertyChanged event when the same
        // address is assigned again.
        if (value == _ipAdr)
          return;
        _ipAdr = value;
        RaisePropertyChanged("IpAdr");
      }
    }
    // *********************************************************************
    //
    public int Port
    {
      get { return _port; }
      set
      {
        // Same rule as IpAdr: PropertyChanged is raised only when the port actually changes, never
        // for a repeated value.
        if (value == _port)
          return;
        _port = value;
        RaisePropertyChanged("Port");
      }
    }
  }
}
