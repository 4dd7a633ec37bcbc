// Stand-in for the docking library AvalonDock (not the real library): writes the panes and the
// documents' ContentId and Title as XML and reads them back, giving each document the content of
// the open document with the same ContentId (or what the callback sets, else none).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;

namespace AvalonDock.Layout.Serialization
{
    public class XmlLayoutSerializer
    {
        private readonly DockingManager _manager;

        public XmlLayoutSerializer(DockingManager manager)
        {
            if (manager == null)
                throw new ArgumentNullException("manager");
            _manager = manager;
        }

        public event EventHandler<LayoutSerializationCallbackEventArgs> LayoutSerializationCallback;

        public void Serialize(TextWriter writer)
        {
            LayoutRoot root = _manager.Layout;
            XElement panel = new XElement("LayoutPanel", new XAttribute("Orientation", root.RootPanel.Orientation));
            foreach (LayoutDocumentPane pane in root.RootPanel.Children)
            {
                panel.Add(new XElement("LayoutDocumentPane", pane.Children.Select(c => new XElement("LayoutDocument",
                    new XAttribute("ContentId", c.ContentId ?? ""),
                    new XAttribute("Title", c.Title ?? ""),
                    new XAttribute("IsActive", c == root.ActiveContent)))));
            }
            new XElement("LayoutRoot", panel).Save(writer);
        }

        public void Deserialize(TextReader reader)
        {
            XElement panelElement = XElement.Load(reader).Element("LayoutPanel");
            LayoutRoot root = _manager.Layout;
            Dictionary<string, object> contents = new Dictionary<string, object>();
            foreach (LayoutContent open in root.Descendents().OfType<LayoutContent>())
            {
                if (!string.IsNullOrEmpty(open.ContentId))
                    contents[open.ContentId] = open.Content;
            }

            LayoutPanel panel = new LayoutPanel();
            panel.Orientation = (Orientation)Enum.Parse(typeof(Orientation), (string)panelElement.Attribute("Orientation"));
            LayoutContent active = null;
            foreach (XElement paneElement in panelElement.Elements("LayoutDocumentPane"))
            {
                LayoutDocumentPane pane = new LayoutDocumentPane();
                foreach (XElement docElement in paneElement.Elements("LayoutDocument"))
                {
                    LayoutDocument document = new LayoutDocument();
                    document.ContentId = (string)docElement.Attribute("ContentId");
                    document.Title = (string)docElement.Attribute("Title");
                    object content;
                    // Each open content goes to one document only.
                    if (contents.TryGetValue(document.ContentId, out content))
                        contents.Remove(document.ContentId);
                    LayoutSerializationCallbackEventArgs args = new LayoutSerializationCallbackEventArgs(document, content);
                    if (LayoutSerializationCallback != null)
                        LayoutSerializationCallback(this, args);
                    document.Content = args.Content;
                    pane.Children.Add(document);
                    if ((bool)docElement.Attribute("IsActive"))
                        active = document;
                }
                panel.Children.Add(pane);
            }
            if (panel.Children.Count == 0)
                panel.Children.Add(new LayoutDocumentPane());
            root.RootPanel = panel;
            // The restored document becomes active once the caller is done restoring, so the
            // listeners it suspended meanwhile hear of it, as of a tab the user selects; an
            // active document that the caller sets meanwhile stays, and one it closed is not set.
            root.ActiveContent = null;
            _manager.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (root.ActiveContent == null && root.Descendents().Contains(active))
                    root.ActiveContent = active;
            }));
        }
    }

    public class LayoutSerializationCallbackEventArgs : EventArgs
    {
        public LayoutSerializationCallbackEventArgs(LayoutContent model, object content)
        {
            Model = model;
            Content = content;
        }

        public LayoutContent Model { get; private set; }

        public object Content { get; set; }
    }
}
