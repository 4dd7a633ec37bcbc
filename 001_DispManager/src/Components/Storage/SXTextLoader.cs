/*
 * Reads and writes a text file either as one string or as a list of pages, where the caller-set
 * delimiter, EOF marker and line-feed marker strings define the page format. The public load and
 * store methods share the private Load and Store steps, and use _fileContent as the staging buffer
 * between file I/O and the page conversions. I/O failures do not throw; they return false and
 * leave the message in Err. A null file name throws instead. All three markers start as empty
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace DispManager.Components.Storage
{
    class SXTextLoader
    {
        /// <summary>
        /// On store this is inserted before each page after the first; on load it is stripped after
        /// delimiters and re-added after each line-feed marker.
        /// </summary>
        private const string CRLF = "\r\n";
        private string _multiDelimiter = "";
        private string _multiEof = "";
        private string _multiLF = "";
        private string _fileContent;
        /// <summary>
        /// Holds only the latest failure message and is never cleared by a later success.
        /// </summary>
        private string _err = "";
        private string _singleText;
        private List<string> _multiText;

        public string SingleText 
        {
            get { return _singleText; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("singleText");
                _singleText = value;
            }
        }

        /// <summary>
        /// While unset, the getter returns a new empty list on each call, so items added to that
        /// list are not kept.
        /// </summary>
        public List<string> MultiText 
        {   
            get 
            {
                // return an empty list instead of a null reference
                if (_multiText == null)
                    return new List<string>();
                return _multiText; 
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("multiText");
                _multiText = value;
            }
        }

        public string MultiTextDelimiter { 
            get { return _multiDelimiter; } 
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                _multiDelimiter = value;
            }
        }

        public string MultiTextEof { 
            get { return _multiEof; } 
            set 
            { 
                if (value == null)
                    throw new ArgumentNullException();
                _multiEof = value; 
            }
        }

        public string MultiTextLF { 
            get { return _multiLF; } 
            set 
            {
                if (value == null)
                    throw new ArgumentNullException();
                _multiLF = value; 
            }
        }

        public string Err
        {
            get { return _err; }
        }

        public SXTextLoader()
        {
        }

        /// <summary>
        /// The whole file content, line breaks included, becomes SingleText.
        /// </summary>
        public bool LoadSingleText(string fileName)
        {
            if (!Load(fileName))
                return false;

            SingleText = _fileContent;
            return true;
        }

        /// <summary>
        /// If either step fails, MultiText keeps its previous value and Err describes the cause.
        /// </summary>
        public bool LoadMultiText(string fileName)
        {
            if (!Load(fileName))
                return false;

            if (!FileContentToMultiText())
                return false;

            return true;
        }

        /// <summary>
        /// If SingleText was never assigned, _fileContent is null and Store throws
        /// InvalidOperationException.
        /// </summary>
        public bool StoreSingleText(string fileName)
        {
            _fileContent = SingleText;
            return Store(fileName);
        }

        /// <summary>
        /// MultiTextToFileContent always succeeds, so false here can only come from the write.
        /// </summary>
        public bool StoreMultiText(string fileName)
        {
            if (!MultiTextToFileContent())
                return false;

            return Store(fileName);
        }

        private bool Load(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            try
            {
                // FileShare.Read lets other readers open the file at the same time. StreamReader
                // detects a byte order mark and otherwise reads UTF-8.
                using (FileStream inStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (StreamReader stReader = new StreamReader(inStream))
                    {
                        _fileContent = stReader.ReadToEnd();
                        stReader.Close();
                        inStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing file or denied access, becomes false plus a
                // message; a null file name throws before the try and is not caught.
                _err = ex.Message;
                return false;
            }
            return true;
        }

        private bool Store(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (_fileContent == null)
                throw new InvalidOperationException("_fileContent must not be null");

            try
            {
                // FileMode.Create truncates an existing file, and FileShare.None blocks other
                // access while writing.
                using (FileStream outStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using (StreamWriter stWriter = new StreamWriter(outStream))
                    {
                        stWriter.Write(_fileContent);
                        stWriter.Close();
                        outStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                _err = ex.Message;
                return false;
            }
            return true;
        }

        private bool FileContentToMultiText()
        {
            // The file must contain the delimiter directly followed by the EOF marker, or consist of
            // the EOF marker alone for an empty page list. Everything
            // from that point on is dropped. Example with delimiter "#", EOF "E", LF "|":
            // "A|B#\r\nC#E" is cut to "A|B#\r\nC", becomes "A|B#C", splits into "A|B" and "C", and
            // ends as "A|\r\nB" and "C".
            int eofIndex = _fileContent.IndexOf(_multiDelimiter + _multiEof);
            if (eofIndex < 0)
            {
                // Only content that is exactly the EOF marker counts as an empty list; for
                // example, with EOF "E" the content "E\r\n" is rejected.
                if (_fileContent == _multiEof)
                {
                    MultiText = new List<string>();
                    return true;
                }
                _err = "Invalid file format.";
                return false;
            }

            // Cutting before the final delimiter means the last page has no trailing delimiter, so
            // the split yields no empty last page.
            _fileContent = _fileContent.Substring(0, eofIndex);
            // This undoes the CRLF that storing writes after each delimiter, and it also removes
            // any CRLF that follows a delimiter inside page text.
            _fileContent = _fileContent.Replace(_multiDelimiter + CRLF, _multiDelimiter); // remove trailing CRLF
            // StringSplitOptions.None keeps empty pages, so two adjacent delimiters produce an
            // empty string between them.
            string[] pageArray = _fileContent.Split(new string[] { _multiDelimiter }, StringSplitOptions.None);
            for (int i = 0; i < pageArray.Length; i++)
            {
                pageArray[i] = pageArray[i].Replace(_multiLF, _multiLF + CRLF);
            }
            MultiText = new List<string>(pageArray);
            return true;
        }

        private bool MultiTextToFileContent()
        {
            // With delimiter "#", EOF "E" and LF "|", the pages "A|\r\nB" and "C" become
            // "A|B#\r\nC#E", which loading turns back into the same two pages; an empty list
            // becomes just "E".
            StringBuilder stb = new StringBuilder();
            string pageStr;
            foreach(string page in MultiText)
            {
                // The separator goes before every page except the first, so each CRLF follows the
                // previous page's delimiter.
                if (stb.Length != 0) // be sure, to insert first CRLF
                    stb.Append(CRLF);

                // Only a CRLF directly after the line-feed marker is removed; other CRLF sequences
                // are written unchanged.
                pageStr = page.Replace(_multiLF + CRLF, _multiLF); // eliminate contained CRLF sequences
                stb.Append(pageStr);
                stb.Append(MultiTextDelimiter);
            }
            stb.Append(MultiTextEof);
            _fileContent = stb.ToString();
            return true;
        }
    }
}
