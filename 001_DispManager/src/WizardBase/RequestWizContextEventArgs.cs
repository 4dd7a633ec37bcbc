using System;


namespace DispManager.WizardBase
{
   /// <summary>
   /// EventArgs für den Event 'RequestWizardContext'
   /// </summary>
   public class RequestWizContextEventArgs : EventArgs
   {
      /// <summary>
      /// Wizard-Context
      /// </summary>
      public WizardContext Context { get; set; }
   }

}
