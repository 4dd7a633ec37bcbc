/*
 * User-interface language choices: automatic, English, German, French or Italian.
 */
using System.Resources;

namespace DispManager
{
    public enum UILang
    {
        auto,
        en,
        de,
        fr,
        it
    }
}
