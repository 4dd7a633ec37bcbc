/*
 * Numeric-only XC document that builds on XCNumDisp and supplies its two S302 displays and their
 * addresses. Addresses come from GetAddress(1) and GetAddress(2) rather than fixed values. The
 * displays are set up from the first two S display infos, and the main window is flagged as an XC
 * board. The other overrides defer to the base class.
 */
namespace DispManager.Displays {
    using System.Windows;
    using System.Windows.Controls;
    using Pelmeto.S302;
    using DispManager.Communication;
    using DispManager.Components;
    using DispManager.Displays.Helper;

    /// <summary>
    /// Interaction logic for MyXCNumDispDoc.xaml
    /// </summary>
    public partial class MyXCNumDispDoc : XCNumDisp
    {
        public MyXCNumDispDoc()
        {
            InitializeComponent();
        }

        public override void Init()
        {
            base.Init();
        }

        #region Managed Methods

        /// <summary>
        /// The loop fills sAdr[0] with GetAddress(1) and sAdr[1] with GetAddress(2), skipping index
        /// 0. They are passed in the same order as numDisp1 and numDisp2.
        /// </summary>
        protected override void InitNumDispAdr()
        {
            this._numDispAdr = new DeviceAdrTable<S302Disp>();

            string[] sAdr = new string[2];
            for (int i = 0; i < sAdr.Length; i++)
            {
                sAdr[i] = this.GetAddress(i + 1);
            }
            S302Disp[] numDisplays = new S302Disp[] { this.numDisp1, this.numDisp2 };

            this._numDispAdr.Init(sAdr, numDisplays);
        }

        /// <summary>
        /// Indexes [0] and [1] directly, so at least two S display infos are expected.
        /// </summary>
        protected override void InitDisplays()
        {
            DispDocInit.InitDisplay(this.numDisp1, this.DisplayInfo.GetSDispInfo()[0]);
            DispDocInit.InitDisplay(this.numDisp2, this.DisplayInfo.GetSDispInfo()[1]);
        }

        #region Main Window

        protected override void InitMainWindow()
        {
            base.InitMainWindow();

            base.DocMainWindowVM.XcBoard = true; 
        }
        #endregion

        protected override void Close()
        {
            base.Close();
        }

        public override bool MainWndClosing()
        {
            return base.MainWndClosing();
        }

        protected override void HandleTransmissionCompleted(object sender, TransmissionCompletedEventArgs e)
        {
            base.HandleTransmissionCompleted(sender, e);
        }

        protected override void ProcessComResponse(IComProtocolEx comProtocol)
        {
            base.ProcessComResponse(comProtocol);
        }
        #endregion

        /// <summary>
        /// Stores a fixed command in the clicked display's CtrlUnit; clicks on other senders change
        /// nothing.
        /// </summary>
        private void NumDispClicked(object sender, RoutedEventArgs e)
        {
            // Check if the sender is the first or the second small display.
            var disp = sender as S302Disp;

            if (disp == numDisp1)
            {
                numDisp1.CtrlUnit.Command = "123";
            }
            else if (disp == numDisp2)
            {
                numDisp2.CtrlUnit.Command = "$A04$A15$A267";
            }
        }

        private void buttonTest_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
