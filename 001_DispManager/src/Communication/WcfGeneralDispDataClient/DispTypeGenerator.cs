/*
 * Builds a display type string from DispInfo out of the document type's enum name and number. For
 * SX502 service documents it also appends the LED size of the first SX display entry.
 */
using System;
using DispManager.Components.Storage;

namespace DispManager.Communication.WcfGeneralDispDataClient
{
    /// <summary>
    /// Generates the Disp Type for a display
    /// </summary>
    class DispTypeGenerator
    {
        public DispTypeGenerator()
        {
        }

        /// <summary>
        /// The Display info of the type
        /// </summary>
        public DisplayInfo DispInfo { get; set; }

        public String Generate()
        {
            if (DispInfo == null)
            {
                throw new ArgumentNullException("DispInfo");
            }

            var type = GenericID();

            // Example: for an SX502 service document whose first entry has LedX 64 and LedY 32,
            // the result is the generic "Name:Number" text followed by "_64x32".
            if (DispInfo.DisplayDoc == DisplayDocType.SX502ServiceDoc)
            {
                type += "_" + this.SX502DefaultDocSize();
            }

            return type;
        }

        private string GenericID()
        {
            return string.Format("{0}:{1}", DispInfo.DisplayDoc.ToString(), (int)DispInfo.DisplayDoc);
        }

        private string SX502DefaultDocSize()
        {
            // GetSXDispInfo must return at least one entry; only the first is used.
            var sx502inf = DispInfo.GetSXDispInfo()[0];

            return string.Format("{0}x{1}", sx502inf.LedX, sx502inf.LedY);
        }
    }
}
