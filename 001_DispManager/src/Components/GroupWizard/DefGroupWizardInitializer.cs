/*
 * Supplies the starting values for the group wizard. InitData returns a GroupWizardData preset for
 * a two-line, twenty-character SX502 broadcast group, using the user's personal folder as the file
 * path. It also lists every open display document that is an enabled broadcast client.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DispManager.Components.Helper;
using DispManager.Components.Helper.AvalonDock;
using DispManager.Components.Storage;
using DispManager.Dialogs.Data;
using DispManager.Dialogs.GroupWizard;
using DispManager.Dialogs.GroupWizard.Data;
using DispManager.Dialogs.Interfaces;
using DispManager.Displays;
using DispManager.Displays.Interfaces;

namespace DispManager.Components.GroupWizard
{
    class DefGroupWizardInitializer : IGroupWizardInit
    {
        private AvalonDock.DockingManager _dockManager;

        public DefGroupWizardInitializer(AvalonDock.DockingManager dockManager)
        {
            // Rejecting a null manager here means InitData can query the manager without its own
            // check.
            if (dockManager == null)
                throw new ArgumentNullException("dockManager");
            _dockManager = dockManager;
        }

        public GroupWizardData InitData()
        {
            GroupWizardData data = new GroupWizardData();
            data.DisplayDoc = DisplayDocType.SX502DefBroadcastDoc;
            data.GroupClientType = typeof(SX502DefaultDoc);
            data.GroupName = "Neue Gruppierung";
            data.GroupLines = 2;
            data.GroupLineChars = 20;
            data.ColorMulti = true;
            data.FilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            data.FileFilter = PelmetoFiles.DisplayFilter;
            data.FileExtension = PelmetoFiles.DisplayExtension;
            data.GroupDimensionEnabled = true;
            data.ColorEnabled = true;
            // Get the clients
            data.GroupClients = new List<BroadcastClientItem>();
            // Only documents currently open in the docking manager are offered as group clients.
            List<DisplayDoc> currentDocs = AvDockHelper.GetMyDocuments<DisplayDoc>(_dockManager);
            foreach (DisplayDoc ddoc in currentDocs)
            {
                // The && short-circuits, so the cast only runs for documents that implement
                // IBroadcastClient. Disabled clients are left out, the same rule the broadcast
                // command handler applies.
                if (ddoc is IBroadcastClient && ((ddoc as IBroadcastClient).BroadcastEnabled))
                    data.GroupClients.Add(new BroadcastClientItem(ddoc.DisplayInfo, ddoc as IBroadcastClient));
            }
            return data;
        }
    }
}
