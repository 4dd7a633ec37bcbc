/*
 * Displays a welcome document whose title comes from a shared resource table and whose
 * FlowDocument content is loaded when the control loads, picked by the current UI language.
 */
using System;
using System.Text;



namespace DispManager.Displays
{
    /// <summary>
    /// Interaction logic for WelcomeDoc.xaml
    /// </summary>
    public partial class WelcomeDoc : DispManagerDoc
    {
        /// <summary>
        /// Static, so all WelcomeDoc instances share one resource manager; GetString looks the
        /// title up for the thread's current UI culture.
        /// </summary>
        static private System.Resources.ResourceManager _res = new System.Resources.ResourceManager("DispManager.Resources.LanguageResources.Local.WelcomeDocRes", typeof(App).Assembly);


        public WelcomeDoc() : base()
        {
            InitializeComponent();
            DocName = _res.GetString("docTitle");
        }

        #region EVENT HANDLERS

        //******************************************************************************
        private void DispManagerDoc_Loaded(object sender, System.Windows.RoutedEventArgs e)
        //******************************************************************************
        {
            try
            {
                // Any failure in loading or casting is caught below and ignored, leaving the
                // viewer's document as it was.
                welcomeDocViewer.Document = (System.Windows.Documents.FlowDocument)System.Windows.Application.LoadComponent(GetLocalizedWelcomeUri());
            }
            catch (Exception)
            {
            }
        }

        //******************************************************************************
        protected System.Uri GetLocalizedWelcomeUri()
        //******************************************************************************
        {
            // Only the language part of the culture is compared, e.g. de-CH and de-DE both give de
            // and map to Welcome.de.xaml; any other language, such as es, falls back to the
            // English file.
            string lng = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            if (lng == "de")
                return new System.Uri("/Resources/Welcome.de.xaml", System.UriKind.Relative);
            else if (lng == "fr")
                return new System.Uri("/Resources/Welcome.fr.xaml", System.UriKind.Relative);
            else if (lng == "it")
                return new System.Uri("/Resources/Welcome.it.xaml", System.UriKind.Relative);
            else
                return new System.Uri("/Resources/Welcome.en.xaml", System.UriKind.Relative);
        }

        #endregion
    }
}
