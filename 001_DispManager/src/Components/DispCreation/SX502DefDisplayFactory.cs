using System;
using System.Windows;
using Pelmeto.SXDisplay.SX502;

using DispManager.Components.Storage;
using DispManager.Displays;
using DispManager.Displays.Interfaces;

using DispManager.Components.OnlineTextTimer;
using DispManager.Components.DisplayBrightnessTimer;
using DispManager.Components.DataFileTimer;

namespace DispManager.Components.DispCreation
{
    /// <summary>
    /// Implements the factory pattern for creating and initializing
    /// DisplayDocs according to the given DisplayInfo structure
    /// </summary>
    class SX502DefDisplayFactory : DisplayFactory
    {
        #region DISPDOCS Properties
        /// <summary>
        /// Get a Instance of the SX502FontDisposer, Usually supplied from outside 
        /// by DispManagerComponents factory, else Exception
        /// </summary>
        public SX502FontDisposer FontDisposer
        {
            // CheckComponents requires this value; it is assigned to every document before Init.
            get;
            set;
        }

        /// <summary>
        /// Get a Instance of the new ComChannelManager to inject it into the
        /// DispDocs
        /// </summary>
        public Communication.ComChannelManager ComChannelManager
        {
            get;
            set;
        }
        public TextTimer TextTimer
        {
            get;
            set;
        }

        public BrightnessTimer BrightnessTimer
        {
            get;
            set;
        }

        /// <summary>
        /// FileTimer is not checked in CheckComponents, so null can be passed on to
        /// IFileTimerClient documents.
        /// </summary>
        public FileTimer FileTimer
        {
            get;
            set;
        }
        #endregion

        #region ABSTRACTFACTORY

        public override DisplayDocType[] SupportedDisplays
        {
            get
            {
                return new DisplayDocType[] { DisplayDocType.SX502DefaultDoc, DisplayDocType.SX502DefBroadcastDoc };
            }
        }

        /// <inheritdoc/>
        /// <exception cref="T:System.NotSupportedException"></exception>
        protected override DispManager.Displays.DisplayDoc CreateDisplay(DisplayDocType dispDocType)
        {
            if (dispDocType == DisplayDocType.SX502DefaultDoc)
            {
                //the basic functional DispDoc
                SX502DefaultDoc dispDoc = new SX502DefaultDoc();
                // Only the default document gets a channel client; the broadcast document is
                // returned without one.
                dispDoc.ComChannelClient = new Communication.ViewComChannelClient(ComChannelManager);
                return dispDoc;
            }
            else if (dispDocType == DisplayDocType.SX502DefBroadcastDoc)
            {
                //the basic functional DispDoc
                return new SX502DefBroadcastDoc();
            }

            throw new NotSupportedException("dispDocType");
        }//CreateDisplay

        protected override void InitDisplay(DisplayDoc dispDoc, DisplayInfo dispInfo)
        {
            if (dispDoc == null)
            {
                throw new ArgumentNullException("dispDoc");
            }
            if (dispInfo == null)
            {
                throw new ArgumentNullException("dispInfo");
            }
            //init the dispdoc
            dispDoc.FontDisposer = FontDisposer;
            dispDoc.DisplayInfo = dispInfo;
            dispDoc.Init();

            //add interface specific members
            ITextTimerClient textTimerClient = dispDoc as ITextTimerClient;
            // Timers are attached after Init and only to documents that implement the matching
            // client interface.
            if (textTimerClient != null)
            {
                textTimerClient.TextTimer = TextTimer;
            }

            IBrightnessTimerClient bright = dispDoc as IBrightnessTimerClient;
            if(bright != null)
            {
                bright.BrightnessTimer = BrightnessTimer;
            }

            IFileTimerClient fileTimerClient = dispDoc as IFileTimerClient;
            if (fileTimerClient != null)
            {
                fileTimerClient.FileTimer = FileTimer;
            }
        }//InitDisplay
        #endregion

        /// <summary>
        /// Check, if all needed Components already have been supplied
        /// by checking for not null
        /// </summary>
        protected override void CheckComponents()
        {
            if (FontDisposer == null)
            {
                throw new ArgumentNullException("FontDisposer");
            }
            if(ComChannelManager == null)
            {
                throw new ArgumentNullException("ComChannelManager");
            }
            if(TextTimer == null)
            {
                throw new ArgumentNullException("TextTimer");
            }
            if(BrightnessTimer == null)
            {
                throw new ArgumentNullException("BrightnessTimer");
            }
        }//CheckComponents
    }//SX502DefDisplayFactory
}
