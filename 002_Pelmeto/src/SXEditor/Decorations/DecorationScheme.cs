/*
 * Holds a named list of decorations; the list is created with the object, so callers can change
 * its contents but cannot replace it.
 */
using System.Collections.Generic;

using Pelmeto.S302;

namespace Pelmeto.SXEditor.Decorations
{
    public class DecorationScheme
    {
        private List<Decoration> _decorations = new List<Decoration>();

        public List<Decoration> Decorations
        {
            get { return _decorations; }
        }

        public string Name { get; set; }
    }
}
