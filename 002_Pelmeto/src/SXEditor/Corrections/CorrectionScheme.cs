/*
 * A named, ordered list of corrections; the list has no setter, so object initializers add to it.
 */
using System.Collections.Generic;

namespace Pelmeto.SXEditor.Corrections
{
    public class CorrectionScheme
    {
        private List<Correction> _corrections = new List<Correction>();

        public List<Correction> Corrections
        {
            get { return _corrections; }
        }

        public string Name { get; set; }
    }
}
