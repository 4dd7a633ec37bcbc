using System;
using System.Collections.Generic;

using Pelmeto.SXTools.Fonts;

namespace Pelmeto.SXDisplay.SX502
{
    /// <summary>
    /// This class <code>SX502FontDisposer</code> handels all neccessary Fonts
    /// </summary>
    public class SX502FontDisposer
    {
        #region fields
        private String _currentFile;
        #endregion fields

        #region properties
        public const String ACALA7P = "Acala7P.sxf";
        public const String ACALA14P = "Acala14P.sxf";
        public const String ACALA14 = "Acala14.sxf";

        /// <summary>
        /// Acala font's
        /// </summary>
        private SX502CharacterSet[] _Acala = 
        {
            new SX502CharacterSet(FontWidth.Standard),      // SERIE 1 R4000 Standard
            new SX502CharacterSet(FontWidth.Extended),      // SERIE 1 R4000 Extended
            new SX502CharacterSet(FontWidth.Standard),      // SERIE 1 R3000 Standard
            new SX502CharacterSet(FontWidth.Extended),      // SERIE 1 R3000 Extended
            new SX502CharacterSet(FontWidth.Standard),      // SERIE 4 R8 Standard
            new SX502CharacterSet(FontWidth.Standard),      // SERIE 4 R4 Standard
            new SX502CharacterSet(FontWidth.Extended)       // SERIE 4 R4 Extended
        };

        /// <summary>
        /// User font's
        /// </summary>
        private Dictionary<String, SX502CharacterSet> _userFonts = new Dictionary<string, SX502CharacterSet>();
        #endregion properties

        #region methods

        /// <summary>
        /// Initialize the Acala Font's by user defined path
        /// </summary>
        /// <param name="path"></param>
        public void InitializeAcalaFonts(String path)
        {
            List<String> invalidFonts = new List<String>();

            // The loop relies on SXFonts.Acala7 through SXFonts.Acala16Ex being consecutive values
            // that match the order of _Acala and ACALA_FILE, so reordering the enum or either
            // array loads fonts into the wrong slot.
            for (SXFonts sxfont = SXFonts.Acala7; sxfont <= SXFonts.Acala16Ex; ++sxfont)
            {
                try
                {
                    InitializeAcala(path, sxfont);
                }
                catch (Exception)
                {
                    // A failing font is recorded by the path it was loading and the loop keeps
                    // going, so one bad file does not stop the other fonts from loading. The same
                    // file can back two slots, so each path is added only once.
                    if (!invalidFonts.Contains(_currentFile))
                        invalidFonts.Add(_currentFile);
                }
            }

            if (invalidFonts.Count != 0)
            {

                // All failed paths travel together in Data["FontPath"] as a List<String>, so
                // callers must read that entry rather than the message.
                Exception e = new Exception();
                e.Data.Add("FontPath", invalidFonts);
                throw e;
            }
        }

        private void InitializeAcala(String path, SXFonts font)
        {
            if ((int)font >= _Acala.Length)
                throw new ArgumentOutOfRangeException("font");

            // This check runs after the range check, so it only matters if a user value falls
            // inside the Acala array range.
            if (font == SXFonts.UserFullHight || font == SXFonts.UserHalfHight)
                throw new NotSupportedException("font");

            // _currentFile is set before Load so the catch in InitializeAcalaFonts can report
            // which file failed. It is cleared only after a successful load.
            _currentFile = path + "\\" + GetAcalaFile(font);

            _Acala[(int)font].Load(_currentFile);

            _currentFile = String.Empty;
        }

        /// <summary>
        /// Add an User-Font
        /// </summary>
        /// <param name="path"></param>
        public void AddUserFont(String path)
        {
            // A path that is already registered is skipped without reloading, so changes made to
            // that file on disk are not picked up.
            if (_userFonts.ContainsKey(path))
                return;

            SX502CharacterSet charSet = new SX502CharacterSet(FontWidth.Standard);
            charSet.Load(path);

            _userFonts.Add(path, charSet);
        }

        /// <summary>
        /// add a user defined font from file located by <code>path</code>
        /// </summary>
        /// <param name="path">filepath to user defined font</param>
        /// <param name="sxUserFont">user font type</param>
        /// <returns></returns>
        public Boolean AddUserFont(String path, FontHeight sxUserFont)
        {
            // The file is loaded and its height checked before the duplicate test. A wrong height
            // therefore throws even when the path is already registered, and a duplicate costs a
            // full load before returning false.
            SX502CharacterSet charSet = new SX502CharacterSet(FontWidth.Standard);
            charSet.Load(path);

            if (charSet.Height != sxUserFont)
                throw new System.InvalidOperationException("font height not valid");

            if (_userFonts.ContainsKey(path))
                return false;

            _userFonts.Add(path, charSet);

            return true;
        }

        /// <summary>
        /// Returns user defined <see cref="Pelmeto.SXTools.Fonts.SX502CharacterSet">character set</see> 
        /// located by <code>path</code>
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public SX502CharacterSet GetUserFont(String path)
        {
            SX502CharacterSet retVal;

            if(_userFonts.TryGetValue(path, out retVal))
                return retVal;

            // A path that was never added, or has been removed, gives null rather than an
            // exception.
            return null;
        }

        /// <summary>
        /// Remove User-Font
        /// </summary>
        /// <param name="path"></param>
        public void RemoveUserFont(String path)
        {
            // Removing a path that was never added does nothing.
            _userFonts.Remove(path);
        }

        /// <summary>
        /// returns a SXTools.Fonts.SX502CharacterSet Object
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        public SX502CharacterSet Acala(SXFonts font)
        {
            if ((int)font >= _Acala.Length)
                throw new ArgumentOutOfRangeException("font");

            if (font == SXFonts.UserFullHight || font == SXFonts.UserHalfHight)
                throw new NotSupportedException("font");

            // A slot that was never loaded has an empty FontFile, so null is returned instead of
            // an empty character set.
            if (_Acala[(int)font].FontFile == String.Empty)
                return null;

            return _Acala[(int)font];
        }
        #endregion methods

        #region structures
        /// <summary>
        /// The index into this array is the SXFonts value, so it must stay parallel to _Acala.
        /// Several variants share one file and differ only in the FontWidth of their slot.
        /// </summary>
        static readonly string[] ACALA_FILE = new String[]
        { 
            "Acala7.sxf",       // SERIE 1  R4000 Standard          
            "Acala7.sxf",       // SERIE 1  R4000 Extended          
            "Acala14C.sxf",     // SERIE 1  R3000 Standard          
            "Acala14C.sxf",     // SERIE 1  R3000 Extended          
            "Acala16.sxf",      // SERIE 4  R8 Standard             
            "Acala16C.sxf",     // SERIE 4  R4 Standard             
            "Acala16C.sxf"      // SERIE 4  R4 Extended             
        };

        /// <summary>
        /// Only the Acala values are accepted. User font values throw NotSupportedException.
        /// </summary>
        public static string GetAcalaFile(SXFonts sxFont)
        {
            switch (sxFont)
            {
                case SXFonts.Acala7:
                case SXFonts.Acala7Ex:
                case SXFonts.Acala14C:
                case SXFonts.Acala14Ex:
                case SXFonts.Acala16:
                case SXFonts.Acala16C:
                case SXFonts.Acala16Ex:
                    return ACALA_FILE[(int)sxFont];
                default:
                    throw new System.NotSupportedException("SXFonts");
            }
        }
        #endregion structures
    }
}
