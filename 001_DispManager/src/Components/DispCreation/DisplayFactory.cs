using System;

using DispManager.Components.Storage;
using DispManager.Displays;

namespace DispManager.Components.DispCreation
{
    /// <summary>
    /// Base of the factories which create and initialize DisplayDocs
    /// according to the given DisplayInfo structure
    /// </summary>
    abstract class DisplayFactory
    {
        /// <summary>
        /// The DisplayDoc types this factory is able to create
        /// </summary>
        public abstract DisplayDocType[] SupportedDisplays
        {
            get;
        }

        /// <summary>
        /// Create the bare DisplayDoc for the given type
        /// </summary>
        protected abstract DisplayDoc CreateDisplay(DisplayDocType dispDocType);

        /// <summary>
        /// The DisplayInfo of the last GetDisplay call
        /// </summary>
        protected DisplayInfo DispInfo
        {
            // This is set at the start of each GetDisplay call, so it always refers to the latest
            // request and one factory cannot run two requests at once.
            get;
            private set;
        }

        /// <summary>
        /// Create and initialize a DisplayDoc for the supplied DisplayInfo
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException">if dispInfo == null</exception>
        public DisplayDoc GetDisplay(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
            {
                throw new ArgumentNullException("dispInfo");
            }
            // DispInfo is assigned before CheckComponents and CreateDisplay so that overrides can
            // read it.
            DispInfo = dispInfo;
            // Missing components cause a throw before any document is created.
            CheckComponents();
            DisplayDoc dispDoc = CreateDisplay(dispInfo.DisplayDoc);
            // The hook runs on the created, uninitialized document; Init has not yet been called.
            DoBeforeInitDisplay(dispDoc, dispInfo);
            InitDisplay(dispDoc, dispInfo);
            return dispDoc;
        }//GetDisplay

        /// <summary>
        /// Initialize the created DisplayDoc with its DisplayInfo
        /// </summary>
        protected virtual void InitDisplay(DisplayDoc dispDoc, DisplayInfo dispInfo)
        {
            if (dispDoc == null)
            {
                throw new ArgumentNullException("dispDoc");
            }
            if (dispInfo == null)
            {
                throw new ArgumentNullException("dispInfo");
            }
            // DisplayInfo has to be assigned before Init, which presumably reads it.
            dispDoc.DisplayInfo = dispInfo;
            dispDoc.Init();
        }//InitDisplay

        /// <summary>
        /// Check, if all needed Components have been supplied
        /// </summary>
        protected virtual void CheckComponents()
        {
        }//CheckComponents

        /// <summary>
        /// Hook which is called after creation and before initialization of the DisplayDoc
        /// </summary>
        protected virtual void DoBeforeInitDisplay(DisplayDoc dispDoc, DisplayInfo dispInfo)
        {
        }//DoBeforeInitDisplay
    }//DisplayFactory
}
