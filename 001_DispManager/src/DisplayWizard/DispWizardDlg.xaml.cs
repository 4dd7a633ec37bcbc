/*
 * A WPF dialog that hosts a display wizard. Setting Initializer fetches one DispWizardData and
 * wraps it in a WizardContext, which becomes the window's DataContext. Six pages are then
 * registered, all sharing that data object, and the page chain is started. When the context raises
 * RequestClose, the dialog result follows whether Result yields a DispWizardData. Initializer must
 * be set before Result is read, because _wizContext is null until then.
 */
using System;
using System.Windows;
using DispManager.WizardBase;
using DispManager.DisplayWizard.Data;
using DispManager.Dialogs.Interfaces;
using System.Resources;

namespace DispManager.DisplayWizard
{
    public partial class DispWizardDlg : Window
    {
        /// <summary>
        /// Null until the Initializer setter runs; Result dereferences it without a check.
        /// </summary>
        private WizardContext _wizContext;
        private IDispWizardInit _initializer;

        public DispWizardDlg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        public IDispWizardInit Initializer
        {
            get { return _initializer; }
            set
            {
                // Rejecting null before assignment keeps any earlier initializer and context in
                // place.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _initializer = value;
                // Runs on every set, so assigning a new initializer rebuilds the context and pages
                // and replaces the DataContext.
                this.Initialize();
            }
        }

        public DispWizardData Result
        {
            get
            {
                // The as cast yields null when WizardData is some other type, and
                // HandleRequestClose treats that as a cancel.
                return _wizContext.WizardData as DispWizardData;
            }
        }

        private void Initialize()
        {
            // This single instance is passed to every page, so edits on one page are visible to
            // the others and end up in Result.
            DispWizardData wizardData = this.Initializer.InitData();

            _wizContext = new WizardContext(wizardData);
            _wizContext.StepLabelCount = 5;
            _wizContext.RenameLastNext = true;
            this.DataContext = _wizContext;
            _wizContext.RequestClose += this.HandleRequestClose;

            CreateWizPages(wizardData);
        }

        // display wizard
        private void CreateWizPages(DispWizardData wizardData)
        {
            // wizard page Define Display
            WizPageBase wizPage = new WizPageDefineDisp(wizardData)
            {
                Title = _res.GetString("wizPageDefineDisp_Title"),
                StepName = _res.GetString("wizPageDefineDisp_StepName")
            };
            _wizContext.AddPage(wizPage);

            // wizard page Define Comm
            wizPage = new WizPageCommunication(wizardData)
            {
                Title = _res.GetString("wizPageCommunication_Title"),
                StepName = _res.GetString("wizPageCommunication_StepName")
            };
            _wizContext.AddPage(wizPage);

            // wizard net page
            wizPage = new WizPageNetSettings(wizardData)
            {
                Title = _res.GetString("wizPageNetSettings_Title"),
                StepName = _res.GetString("wizPageNetSettings_StepName")
            };
            _wizContext.AddPage(wizPage);

            // wizard com page
            wizPage = new WizPageComSettings(wizardData)
            {
                Title = _res.GetString("wizPageComSettings_Title"),
                StepName = _res.GetString("wizPageComSettings_StepName")
            };
            _wizContext.AddPage(wizPage);

            // wizard store page
            wizPage = new WizPageStore(wizardData)
            {
                Title = _res.GetString("wizPageStore_Title"),
                StepName = _res.GetString("wizPageStore_StepName")
            };
            _wizContext.AddPage(wizPage);

            // wizard page modem
            wizPage = new WizPageModemSettings(wizardData)
            {
                Title = _res.GetString("wizPageModemSettings_Title"),
                StepName = _res.GetString("wizPageModemSettings_StepName")
            };
            _wizContext.AddPage(wizPage);


            Type[] startPages = new Type[] { typeof(WizPageDefineDisp),
                                             typeof(WizPageCommunication)};

            // Only the first two page types form the starting chain; the other four are registered
            // but not placed in it here.
            _wizContext.InitPageChain(startPages, 0, -1);
        }

        private void HandleRequestClose(object sender, EventArgs e)
        {
            // Assigning DialogResult on a window shown with ShowDialog closes it and returns this
            // value to the caller.
            this.DialogResult = (this.Result != null);
        }

        /// <summary>
        /// Static, so all dialogs share one lookup; GetString returns null for a missing key,
        /// leaving that Title or StepName empty.
        /// </summary>
        private static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.DispWizard.DispWizardDlgRes", typeof(App).Assembly);
    }
}
