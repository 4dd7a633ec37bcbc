using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Formatters.Binary;
using DispManager.Components.Helper;


namespace DispManager.Components.Storage
{
    // --------------------------- class BinaryIsolatedStorage ---------------------------
    /// <summary>
    /// Die Klasse dient zum generelles Speichern und Laden von Objekten.
    /// </summary>
    /// <remarks>
    /// Siehe auch MSDN - .NET Framework Developer's Guide. 
    /// IsolatedStorageFile Class [C#] - Example 
    /// </remarks>
    abstract class BinaryIsolatedStorage
    {
        // ---------------------------------- Fields ------------------------------------
        /// <summary>
        /// Der Speicherort des Datenspeichers
        /// </summary>
        private string _dirName;

        /// <summary>
        /// der vollständige Dateipfad des Datenspeichers
        /// </summary>
        private string _filePath;

        /// <summary>
        /// Der Datenspeicher
        /// </summary>
        private IsolatedStorageFile _isoStore;

        /// <summary>
        /// Der Dateiname
        /// </summary>
        private string _fileName;

        // --------------------------------- Properties ---------------------------------
        /// <summary>
        /// Der Dateiname ohne Pfadangabe
        /// </summary>
        protected string FileName
        {
            get { return _fileName; }
            set
            {
                // Only null is rejected here. Any other string, including an empty one, becomes
                // part of the path.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _fileName = value;
                // The path is rebuilt on every set from the directory fixed in the constructor.
                // For example, "DispManager" and "FileTimerItems" give
                // "DispManager\FileTimerItems". Until FileName is set, _filePath is null and every
                // store or load returns false.
                _filePath = _dirName + "\\" + _fileName;
            }
        }

        /// <summary>
        /// Fehlerstring, der bei Fehlern aus der internen catch-Kluasel gefüllt wird.
        /// </summary>
        public string Error { get; protected set; }


        // --------------------------------- Constructors -------------------------------
        /// <summary>
        /// erzeugt eine Instanz von <see cref="BinaryIsolatedStorage"/> 
        /// </summary>
        public BinaryIsolatedStorage()
        {
            // Der Produktname bestimmt den Speicherort.
            _dirName = MyAssemblyInfo.ProductName();

            // Die Adresse des Datenspeichers wird bestimmt.
            // Dieser Speicher ist der anwendungsbezogene Datenspeicher.  
            _isoStore = IsolatedStorageFile.GetUserStoreForAssembly();

            // Es wird geprüft ob im Datenspeicher ein Verzeichnis frei ist.  
            // In diesenem Verzeichnis wird das Objekt gespeichert. 
            CheckDir();
        }


        // -------------------------------- Methods ------------------------------------
        /// <summary>
        /// Prüft ob im Datenspeicher ein Speicherort frei ist.  
        /// </summary>
        /// <returns> bool, true wenn der Speicherort frei ist </returns>
        /// <remarks>
        /// Der Produktname in der Assemblyinfo.cs bestimmt den Speicherort. 
        /// Z.B. alle Anwendungen, die zum Produkt "DispManager" gehören, verwenden den gleichen Speicherort.
        /// Sollte "_dirName" nicht gefüllt sein, wird die Datei im "root"-Verzeichnis abgelegt.  
        /// </remarks>
        protected bool CheckDir()
        {
            // Any failure while checking or creating the directory is reported only as false.
            // Error is not set on this path.
            try
            {
                // With an empty directory name no directory is created, and files go into the root
                // of the store.
                if (_dirName != String.Empty)
                {
                    // An empty result means no directory of this name exists yet.
                    string[] dirList = _isoStore.GetDirectoryNames(_dirName);

                    // Sollte das Verzeichnis nicht exsistieren, muss es angelegt werden
                    if (dirList.Length == 0)
                    {
                        _isoStore.CreateDirectory(_dirName);
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Speichert ein Objekt.
        /// </summary>
        /// <param name="objStore"> Das zu speichernde Objekt.</param>
        /// <returns> bool, true wenn Speichern erfolgreich</returns>
        protected bool StoreObject(object objStore)
        {
            // Argument errors are thrown, while I/O and serialization errors come back as false
            // with Error set.
            if (objStore == null)
            {
                throw new ArgumentNullException("objStore");
            }

            try
            {
                // FileMode.Create empties an existing file, so each store replaces the whole
                // previous content.
                using (var stream = new IsolatedStorageFileStream(
                    _filePath, FileMode.Create, _isoStore))
                {
                    BinaryFormatter formatter = new BinaryFormatter();

                    formatter.Serialize(stream, objStore);
                }
            }
            catch (Exception ex)
            {
                // Error is never reset on success, so it holds the message of the last failure,
                // not necessarily of this call.
                Error = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Läd ein Objekt.
        /// </summary>
        /// <param name="objLoad">Gibt das Object zurück wenn Laden erfolgreich.</param>
        /// <returns> bool, true wenn Laden erfolgreich</returns>
        protected bool LoadObject(out object objLoad) 
        {
            // objLoad stays null on any failure, including a missing file, because FileMode.Open
            // throws when the file is absent.
            objLoad = null;
            try
            {
                using (var stream = new IsolatedStorageFileStream(
                    _filePath, FileMode.Open, _isoStore))
                {
                    BinaryFormatter formatter = new BinaryFormatter();

                    objLoad = formatter.Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Speichert den Inhalt des MemoryStreams.
        /// </summary>
        /// <param name="stream">Der zu speichernde MemoryStream.</param>
        /// <returns> bool, true wenn Speichern erfolgreich</returns>
        protected bool StoreStream(MemoryStream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            try
            {
                using (var memStream = new IsolatedStorageFileStream(
                    _filePath, FileMode.Create, _isoStore))
                {
                    // The stream is rewound first, so the full content is written regardless of
                    // where the caller left the position. Afterwards the caller's stream is
                    // positioned at its end.
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.CopyTo(memStream);
                }
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lädt einen MemoryStream mit dem Inhalt aus dem Speicher.
        /// </summary>
        /// <param name="stream">Der zu ladende MemoryStream.</param>
        /// <returns> bool, true wenn Laden erfolgreich</returns>
        protected bool LoadStream(out MemoryStream stream)
        {
            // The caller always receives a stream instance. On failure it may be empty or only
            // partly filled.
            stream = new MemoryStream();
            try
            {
                using (var memStream = new IsolatedStorageFileStream(
                    _filePath, FileMode.Open, _isoStore))
                {
                    memStream.CopyTo(stream);
                    // The stream is rewound after copying so the caller can read it from the
                    // start.
                    stream.Seek(0, SeekOrigin.Begin);
                }
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                return false;
            }

            return true;
        }

    }
}
