/*
 * Hosts the three-step broadcast group wizard. Setting Initializer asks it for the GroupWizardData
 * and builds a WizardContext around that data, which becomes the window's DataContext. It then
 * adds the define, grouping and store pages, which all work on that one data object, and sets up
 * the page chain. When the context asks to close, the dialog result is true only if Result is not
 * null. Initializer has to be set before Result is read, because _wizContext is created only then.
 */
using System;
using System.Windows;
using DispManager.WizardBase;
using DispManager.Dialogs.GroupWizard.Data;
using DispManager.Dialogs.Interfaces;
using DispManager.Resources.LanguageResources.Local.GroupWizard;

namespace DispManager.Dialogs.GroupWizard
{
    /// <summary>
    /// The broadcast group wizard: define group -> grouping -> store.
    /// </summary>
    public partial class GroupWizardDlg : Window
    {
        private WizardContext _wizContext;
        private IGroupWizardInit _initializer;

        public GroupWizardDlg()
        {
            InitializeComponent();
            Title = GroupWizardDlgRes.dlg_Title;
        }

        /// <summary>
        /// Assigning builds the wizard context and its pages from the initializer's data.
        /// </summary>
        public IGroupWizardInit Initializer
        {
            get { return _initializer; }
            set
            {
                if (value == null)
                {
                    // A null initializer is rejected before anything is stored, so the earlier
                    // initializer and context stay in place.
                    throw new ArgumentNullException();
                }
                _initializer = value;
                this.Initialize();
            }
        }

        /// <summary>
        /// The wizard data, or null when the wizard was cancelled.
        /// </summary>
        public GroupWizardData Result
        {
            get { return _wizContext.WizardData as GroupWizardData; }
        }

        private void Initialize()
        {
            GroupWizardData wizardData = this.Initializer.InitData();

            _wizContext = new WizardContext(wizardData);
            this.DataContext = _wizContext;
            // HandleRequestClose turns the context's close request into DialogResult, which also
            // closes the window when it is shown modally.
            _wizContext.RequestClose += this.HandleRequestClose;

            _wizContext.AddPage(new WizPageDefineGroup(wizardData)
            {
                Title = GroupWizardDlgRes.wizPageDefineGroup_Title,
                StepName = GroupWizardDlgRes.wizPageDefineGroup_StepName
            });
            _wizContext.AddPage(new WizPageGrouping(wizardData)
            {
                Title = GroupWizardDlgRes.wizPageGrouping_Title,
                StepName = GroupWizardDlgRes.wizPageGrouping_StepName
            });
            _wizContext.AddPage(new WizPageStoreGroup(wizardData)
            {
                Title = GroupWizardDlgRes.wizPageStoreGroup_Title,
                StepName = GroupWizardDlgRes.wizPageStoreGroup_StepName
            });

            // These page types have to match the pages added above and be listed in the order the
            // steps run.
            Type[] pageChain = new Type[] { typeof(WizPageDefineGroup),
                                            typeof(WizPageGrouping),
                                            typeof(WizPageStoreGroup) };
            _wizContext.InitPageChain(pageChain, 0, 2);
        }

        private void HandleRequestClose(object sender, EventArgs e)
        {
            // Result casts the context's WizardData to GroupWizardData, so a null there gives
            // false.
            this.DialogResult = (this.Result != null);
        }
    }
}
