using System;
using Pelmeto.SXDisplay.SX502;
using DispManager.Displays;
using DispManager.Displays.Interfaces;
using DispManager.Communication;
using DispManager.Components.DisplayBrightnessTimer;
using DispManager.Components.OnlineTextTimer;
using DispManager.Components.DataFileTimer;


namespace DispManager.Components
{
   /// <summary>
   /// Factory-Klasse zum Erstellen einer Display-Instanz anhand der Klasse 'DisplayDoc' <para>
   /// Die Factory-Methode 'GetDisplay' ruft intern die virtuelle Methode 'CreateDisplay' auf.
   /// </para>
   /// </summary>
   class DisplayFactory
   {
      /// <summary>
      /// FontDisposer
      /// </summary>
      public SX502FontDisposer FontDisposer { get; set; }


      /// <summary>
      /// ComChannelManager
      /// </summary>
      public ComChannelManager ComChannelManager { get; set; }

      /// <summary>
      /// TextTimer
      /// </summary>
      public TextTimer TextTimer { get; set; }

      /// <summary>
      /// BrightnessTimer
      /// </summary>
      public BrightnessTimer BrightnessTimer { get; set; }

      /// <summary>
      /// FileTimer
      /// </summary>
      public FileTimer FileTimer { get; set; }


      /// <summary>
      /// Create an initialized Dispaly by the DispInfo (Interface)
      /// </summary>
      /// <param name="dispInfo">DispInfo</param>
      /// <returns>DispManager.Displays.DisplayDoc</returns>
      public DispManager.Displays.DisplayDoc GetDisplay(DispManager.Components.Storage.DisplayInfo dispInfo)
      {
         if (dispInfo == null)
         {
            throw new ArgumentNullException("dispInfo");
         }

         // The components are checked before any display is created, so a missing one fails before
         // a half-initialized display exists.
         CheckComponents();

         // The documents of the later version come from their own factories.
         DispCreation.DisplayFactory laterFactory = GetLaterFactory(dispInfo.DisplayDoc);
         if (laterFactory != null)
         {
            return laterFactory.GetDisplay(dispInfo);
         }

         DisplayDoc retVal = CreateDisplay(dispInfo.DisplayDoc);
         // FontDisposer and DisplayInfo are assigned before Init, so Init can use both.
         retVal.FontDisposer = this.FontDisposer;
         retVal.DisplayInfo = dispInfo;
         retVal.Init();

         // Timers are assigned only to displays that implement the matching target interface;
         // other display types get none.
         ITextTimerTarget textTimerTarget = retVal as ITextTimerTarget;
         if (textTimerTarget != null)
         {
            textTimerTarget.TextTimer = TextTimer;
         }

         IBrightnessTimerTarget brightnessTimerTarget = retVal as IBrightnessTimerTarget;
         if (brightnessTimerTarget != null)
         {
            brightnessTimerTarget.BrightnessTimer = BrightnessTimer;
         }

         // FileTimer is not checked in CheckComponents, so a display that implements
         // IFileTimerTarget can receive null here.
         IFileTimerTarget fileTimerTarget = retVal as IFileTimerTarget;
         if (fileTimerTarget != null)
         {
            fileTimerTarget.FileTimer = FileTimer;
         }

         return retVal;
      }

      /// <summary>
      /// Creates a DisplayDoc depending on the type of the enum 'dispDocType'
      /// </summary>
      /// <param name="dispDocType">DisplayDocType</param>
      /// <returns>DisplayDoc</returns>
      protected virtual DisplayDoc CreateDisplay(DispManager.Components.Storage.DisplayDocType dispDocType)
      {
         // Every document type except SX502DefBroadcastDoc gets its own channel client on the
         // shared ComChannelManager.
         if (dispDocType == DispManager.Components.Storage.DisplayDocType.SX502DefaultDoc)
         {
            DisplayDoc retVal = new SX502DefaultDoc();
            retVal.ComChannelClient = new DispManager.Communication.ViewComChannelClient(this.ComChannelManager);
            return retVal;
         }
         else if (dispDocType == DispManager.Components.Storage.DisplayDocType.SX502DefBroadcastDoc)
         {
            // This document type is given no ComChannelClient, so its ComChannelClient stays at
            // the value the class itself sets.
            return new SX502DefBroadcastDoc();                                                      // kein Communication
         }
         else if (dispDocType == DispManager.Components.Storage.DisplayDocType.XCDispDoc)
         {
            DisplayDoc retVal = new XCDispDoc();
            retVal.ComChannelClient = new DispManager.Communication.ViewComChannelClient(this.ComChannelManager);

            return retVal;
         }
         else if (dispDocType == DispManager.Components.Storage.DisplayDocType.XCNumDispDoc)
         {
            DisplayDoc retVal = new MyXCNumDispDoc();
            retVal.ComChannelClient = new DispManager.Communication.ViewComChannelClient(this.ComChannelManager);

            return retVal;
         }
         else
         {
            // An unlisted document type stops the factory here, before any setup in GetDisplay
            // runs.
            throw new NotSupportedException("dispDocType");
         }
      }

      /// <summary>
      /// The factory of a document type of the later version, with this factory's components; null for the others.
      /// </summary>
      private DispCreation.DisplayFactory GetLaterFactory(DispManager.Components.Storage.DisplayDocType dispDocType)
      {
         if (dispDocType == DispManager.Components.Storage.DisplayDocType.SX502ServiceDoc)
         {
            return new DispCreation.SX502ServiceDispFactory() { FontDisposer = FontDisposer, TextTimer = TextTimer, BrightnessTimer = BrightnessTimer, FileTimer = FileTimer };
         }
         if (dispDocType == DispManager.Components.Storage.DisplayDocType.MyXCDispDoc)
         {
            return new DispCreation.MyXCDispFactory() { FontDisposer = FontDisposer, ComChannelManager = ComChannelManager, TextTimer = TextTimer, BrightnessTimer = BrightnessTimer, FileTimer = FileTimer };
         }
         return null;
      }

      /// <summary>
      /// Überprüft ob alle benötigten Properties gesetzt sind
      /// </summary>
      protected virtual void CheckComponents()
      {
         // Each missing component is reported by its property name, in the order of the checks.
         if (FontDisposer == null)
         {
            throw new ArgumentNullException("FontDisposer");
         }

         if (ComChannelManager == null)
         {
            throw new ArgumentNullException("ComChannelManager");
         }

         if (TextTimer == null)
         {
            throw new ArgumentNullException("TextTimer");
         }

         if (BrightnessTimer == null)
         {
            throw new ArgumentNullException("BrightnessTimer");
         }
      }
   }
}
