/*
 * Creates the MyXCDispDoc for the inherited GetDisplay flow. Component checks and InitDisplay come
 * from SX502DefDisplayFactory, so the font disposer and the timers are attached there. Only the
 * construction step differs.
 */
using System;
using System.Windows;


using DispManager.Components.Storage;
using DispManager.Displays;
using DispManager.Displays.Interfaces;

namespace DispManager.Components.DispCreation
{
    /// <summary>
    /// For the MyXCDispDoc
    /// </summary>
    class MyXCDispFactory : SX502DefDisplayFactory
    {
        public override DisplayDocType[] SupportedDisplays
        {
            get
            {
                return new DisplayDocType[] { DisplayDocType.MyXCDispDoc };
            }
        }

        /// <inheritdoc/>
        /// <exception cref="T:System.NotSupportedException"></exception>
        protected override DispManager.Displays.DisplayDoc CreateDisplay(DisplayDocType dispDocType)
        {
            if (dispDocType == DisplayDocType.MyXCDispDoc)
            {
                //the basic functional DispDoc
                MyXCDispDoc dispDoc = new MyXCDispDoc();
                // GetDisplay runs CheckComponents before CreateDisplay, so ComChannelManager is
                // already known non-null here. Each document gets a new client over the shared
                // manager.
                dispDoc.ComChannelClient = new Communication.ViewComChannelClient(ComChannelManager);
                return dispDoc;
            }
            // SX502 types are rejected here although the base factory handles them.
            throw new NotSupportedException("dispDocType");
        }//CreateDisplay
    }//MyXCDispFactory
}
