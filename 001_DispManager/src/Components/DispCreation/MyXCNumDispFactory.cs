/*
 * Creates the MyXCNumDispDoc. CheckComponents and InitDisplay are inherited from
 * SX502DefDisplayFactory, so this class only builds the bare document and gives it its
 * communication client.
 */
using System;
using System.Windows;


using DispManager.Components.Storage;
using DispManager.Displays;
using DispManager.Displays.Interfaces;

namespace DispManager.Components.DispCreation
{
    /// <summary>
    /// For the MyXCNumDispDoc
    /// </summary>
    class MyXCNumDispFactory : SX502DefDisplayFactory
    {
        public override DisplayDocType[] SupportedDisplays
        {
            get
            {
                // This must stay in step with the type tested in CreateDisplay. Any other listed
                // type would reach the NotSupportedException.
                return new DisplayDocType[] { DisplayDocType.MyXCNumDispDoc };
            }
        }

        /// <inheritdoc/>
        /// <exception cref="T:System.NotSupportedException"></exception>
        protected override DispManager.Displays.DisplayDoc CreateDisplay(DisplayDocType dispDocType)
        {
            if (dispDocType == DisplayDocType.MyXCNumDispDoc)
            {
                //the basic functional DispDoc
                MyXCNumDispDoc dispDoc = new MyXCNumDispDoc();
                // Safe to dereference because CheckComponents has already rejected a null
                // ComChannelManager before GetDisplay calls this.
                dispDoc.ComChannelClient = new Communication.ViewComChannelClient(ComChannelManager);
                return dispDoc;
            }
            throw new NotSupportedException("dispDocType");
        }//CreateDisplay
    }//MyXCNumDispFactory
}
