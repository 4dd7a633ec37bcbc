/*
 * Extension methods on an AvalonDock DockingManager that collect LayoutDocument objects from the
 * layout's document panes and from floating windows. They filter the documents' content by type
 * and read or set the active content. GetDocuments is the base that the typed lookups and
 * ActivateDocument build on.
 */
namespace DispManager.Components.Helper.AvalonDock
{
    using global::AvalonDock;
    using global::AvalonDock.Controls;
    using global::AvalonDock.Layout;
    using DispManager.Displays;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class AvDockHelper
    {
        /// <summary>
        /// Collects the documents under each document pane of the layout, then those under each
        /// floating window's model, into a new list on every call.
        /// </summary>
        public static List<LayoutDocument> GetDocuments(this DockingManager dockManager)
        {
            if (dockManager == null)
            {
                throw new ArgumentNullException("dockManager");
            }
            List<LayoutDocument> list = new List<LayoutDocument>();
            foreach (LayoutDocumentPane pane in dockManager.Layout.Descendents().OfType<LayoutDocumentPane>())
            {
                IEnumerable<LayoutDocument> collection = pane.Descendents().OfType<LayoutDocument>();
                list.AddRange(collection);
            }
            foreach (ILayoutElement element in from w in dockManager.FloatingWindows select w.Model)
            {
                IEnumerable<LayoutDocument> enumerable3 = element.Descendents().OfType<LayoutDocument>();
                list.AddRange(enumerable3);
            }
            return list;
        }

        /// <summary>
        /// Keeps the content objects of type T in the order GetDocuments returns them; OfType skips
        /// null content and content of other types.
        /// </summary>
        public static List<T> GetMyDocuments<T>(this DockingManager dockManager)
        {
            if (dockManager == null)
            {
                throw new ArgumentNullException("dockManager");
            }
            List<LayoutDocument> documents = GetDocuments(dockManager);
            IEnumerable<object> content = from d in documents select d.Content;
            IEnumerable<T> source = from o in content.OfType<T>() select o;
            return new List<T>(source);
        }

        public static T GetMyFirstDocument<T>(this DockingManager dockManager)
        {
            List<T> myDocuments = GetMyDocuments<T>(dockManager);
            if (myDocuments.Count != 0)
            {
                return myDocuments[0];
            }
            // default(T), which is null for reference types, signals that no document of that type
            // is shown.
            return default(T);
        }

        public static object GetActiveContent(this DockingManager dockManager)
        {
            if (dockManager == null)
            {
                throw new ArgumentNullException("dockManager");
            }
            // Returns the content object of the active layout item, not the LayoutContent wrapper,
            // and null when nothing is active.
            LayoutContent activeContent = dockManager.Layout.ActiveContent;
            if (activeContent == null)
            {
                return null;
            }
            return activeContent.Content;
        }

        /// <summary>
        /// Makes active the layout document whose content is doc, matched by reference. A null doc,
        /// or one not shown in any document, changes nothing.
        /// </summary>
        public static void ActivateDocument(this DockingManager dockManager, DispManagerDoc doc)
        {
            if (dockManager == null)
            {
                throw new ArgumentNullException("dockManager");
            }
            if (doc != null)
            {
                List<LayoutDocument> documents = GetDocuments(dockManager);
                foreach (LayoutDocument document in documents)
                {
                    if (document.Content == doc)
                    {
                        dockManager.Layout.ActiveContent = document;
                        return;
                    }
                }
            }
        }

        public static global::AvalonDock.Controls.LayoutFloatingWindowControl[] GetFloatingWindows(this DockingManager dockManager)
        {
            if (dockManager == null)
            {
                throw new ArgumentNullException("dockManager");
            }
            // Returns a snapshot array, so later changes to the floating windows do not affect it.
            return (from w in dockManager.FloatingWindows select w).ToArray<global::AvalonDock.Controls.LayoutFloatingWindowControl>();
        }
    }
}
