using System;

using System.Windows;
using System.Windows.Controls;

using System.Windows.Threading;


namespace DispManager.Displays
{
	/// <summary>
	/// Interaction logic for S302Doc.xaml
	/// </summary>
	public partial class S302Doc : DispManagerDoc, IDisposable
	{
    private bool _disposed;

    private DispatcherTimer _clockTimer = new DispatcherTimer();
    /// <summary>
    /// Only the Second part is compared, so this start value makes the first tick update the
    /// display unless the current second is zero.
    /// </summary>
    private DateTime _lastTime = new DateTime(1972, 12, 24, 0, 0, 0);

		public S302Doc()
		{		
      this.InitializeComponent();
      this.dispS302.CtrlUnit = new Pelmeto.S302.S302CtrlUnit();

      Pelmeto.S302.S302CtrlUnit s302Ctrl = this.dispS302.CtrlUnit as
        Pelmeto.S302.S302CtrlUnit;

      // Synchronize flashing colon
      s302Ctrl.SyncFlashColon = true;

      // Initialize clock timer
      _clockTimer.Interval = TimeSpan.FromSeconds(0.5);
      _clockTimer.Tick += new EventHandler(ClockTimer_Tick);
      _clockTimer.Start();
		}

    // Destructor
    ~S302Doc()
    {
    }


    // Close handling  
    protected override void Close()
    {   
      // Free resources
      this.Dispose();

      // Call base class
      base.Close();
    }


    // Clock timer tick
    private void ClockTimer_Tick(object sender, EventArgs e)
    {
      // Sampling every half second catches each change of second at most half a second late.
      DateTime currTime = DateTime.Now;

      // Check for time change
      if (currTime.Second != _lastTime.Second)
      {
        // Store current time
        _lastTime = currTime;

        string sTime = "";

        // D2 pads each part to two digits, so 9:05:07 becomes "090507", six digits with no
        // separators.
        sTime += string.Format("{0:D2}", currTime.Hour);
        sTime += string.Format("{0:D2}", currTime.Minute);
        sTime += string.Format("{0:D2}", currTime.Second);

        // Update time
        this.dispS302.CtrlUnit.Command = sTime;
      }
    }

    // Dispose
    public void Dispose()
    {
      Dispose(true);
    }
    
    // Dispose resources
    private void Dispose(bool disposing)
		{
			// The flag makes a repeated Dispose do nothing; it is set only on the disposing path.
			if (!_disposed)
			{
				if (disposing)
				{
          // Dispose of the display's control unit
          Pelmeto.S302.S302CtrlUnit s302Ctrl = this.dispS302.CtrlUnit as
            Pelmeto.S302.S302CtrlUnit;
 
          s302Ctrl.Dispose();

          // Stop clock timer
          _clockTimer.Stop();

          _disposed = true;
				}					
			}
		}

    private void HandleMyCommandExecuted(object sender,
      System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      MessageBox.Show("S302DocHandler My Command!");
    }
    private void HandleMyCommandcanExecute(object sender,
      System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
        // The command is always enabled.
        e.CanExecute = true;
    }

	}		// End of Class Definition
}			// End of Namespace Definition
