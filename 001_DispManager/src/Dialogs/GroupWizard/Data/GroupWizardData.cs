using System;
using System.Collections.Generic;
using DispManager.Components.Storage;
using DispManager.Dialogs.Data;

namespace DispManager.Dialogs.GroupWizard.Data
{
    /// <summary>
    /// Data of the group wizard: the broadcast group display and its clients.
    /// </summary>
    public class GroupWizardData
    {
        /// <summary>
        /// The document type of the group display.
        /// </summary>
        public DisplayDocType DisplayDoc { get; set; }

        /// <summary>
        /// Only clients of this document type can join the group.
        /// </summary>
        public Type GroupClientType { get; set; }

        /// <summary>
        /// The name of the group display; also its broadcast ID.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// The number of lines of the group display.
        /// </summary>
        public int GroupLines { get; set; }

        /// <summary>
        /// The number of chars per line of the group display.
        /// </summary>
        public int GroupLineChars { get; set; }

        /// <summary>
        /// The group display is multi coloured.
        /// </summary>
        public bool ColorMulti { get; set; }

        /// <summary>
        /// The group display is single coloured red.
        /// </summary>
        public bool ColorRed { get; set; }

        /// <summary>
        /// The folder of the group display's file.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The file dialog filter of the group display's file.
        /// </summary>
        public string FileFilter { get; set; }

        /// <summary>
        /// The file extension of the group display's file.
        /// </summary>
        public string FileExtension { get; set; }

        /// <summary>
        /// The full file name of the group display's file.
        /// </summary>
        public string FullFileName { get; set; }

        /// <summary>
        /// TRUE if the lines and chars can be set.
        /// </summary>
        public bool GroupDimensionEnabled { get; set; }

        /// <summary>
        /// TRUE if the colour can be chosen.
        /// </summary>
        public bool ColorEnabled { get; set; }

        /// <summary>
        /// The displays that can join the group.
        /// </summary>
        public List<BroadcastClientItem> GroupClients { get; set; }

        /// <summary>
        /// The broadcast ID of the group display.
        /// </summary>
        public string BroadcastDispID { get; set; }
    }
}
