using System;
using System.Linq;
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DispManager.Components.Helper;

// ---------------------------- scope DispManager ---------------
namespace DispManager.Components.Storage
{


    // ------------------------- class RegisteredDisplay ----------------------
    /// <summary>
    /// Die Klasse stellt ein registriertes Displaydokument dar.
    /// </summary>
    public class RegisteredDisplay
    {

        /// <summary>
        /// The name oft he doc.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Die Pfadanagbe des Displaydokumnets.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The display image path
        /// </summary>
        public string DispImg { get; set; }


        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="DispManager.Components.Storage.RegisteredDisplay"/>.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="DispManager.Components.Storage.RegisteredDisplay"/>.</param>
        /// <returns><c>true</c> if the specified <see cref="System.Object"/> is equal to the current
        /// <see cref="DispManager.Components.Storage.RegisteredDisplay"/>; otherwise, <c>false</c>.</returns>
        public override bool Equals(Object obj)
        {
            // Two entries are equal when either the name or the path matches. Contains therefore
            // rejects a display that shares only its name or only its path with a registered one.
            // DispImg plays no part in equality.
            RegisteredDisplay otherReg = obj as RegisteredDisplay;

            if (otherReg == null)
            {
                return false;
            }

            if (otherReg.Name == Name)
            {
                return true;
            }

            if (otherReg.Path == Path)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in
        /// hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>A hash code for the current <see cref="DispManager.Components.Storage.RegisteredDisplay"/>.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

    }

    // -------------------------- class RegisteredDispCollection --------------------
    /// <summary>
    /// Die Klasse stellt die Collection registrierter Displaydokumente dar.
    /// </summary>
    [Serializable]
    public class RegisteredDispCollection : ObservableCollection<RegisteredDisplay>
    {  
    }

    // --------------------------- class RegisteredDisplayLoader --------------------------
    /// <summary>
    /// Die Klasse lädt registrierte Displaydokumente aus einem Datenspeicher und
    /// speichert diese.
    /// </summary>
    internal class RegisteredDisplayLoader
    {
        // -------------------------------------- Consts ---------------------------------------
        private const string FILE_NAME = "RegDisplays";

        private string _dirName; 
        /// <summary>
        /// A single readonly instance. LoadRegistration clears and refills it instead of replacing
        /// it, so bindings to RegisteredDisplays stay attached.
        /// </summary>
        private readonly RegisteredDispCollection _registerdDisplays = new RegisteredDispCollection();

        private string _fileName;
        private event EventHandler<NewDisplayEventArgs> _newDisplayHandler;

       // ----------------------------------- Properties ------------------------------------
        public RegisteredDispCollection RegisteredDisplays
        {
            get { return _registerdDisplays; }
        }

        public event EventHandler<NewDisplayEventArgs> NewDisplay
        {
            add { _newDisplayHandler += value; }
            remove { _newDisplayHandler -= value; }
        }

       // ------------------------------------ Constructors ---------------------------------
        public RegisteredDisplayLoader()
        {
             string dirName = MyAssemblyInfo.ProductName();
             Init(dirName);
        }

        public RegisteredDisplayLoader(string dirName)
        {
            Init(dirName);
        }

        private void Init(string dirName)
        {
            if (dirName == null)
            {
                throw new ArgumentNullException("dirName");
            }

            _dirName = dirName;
            // For example, "DispManager" gives "DispManager\RegDisplays". An empty name places the
            // file in the root of the store.
            if (_dirName != String.Empty)
            {
                _fileName = _dirName + "\\" + FILE_NAME;
            }
            else
            {
                _fileName = FILE_NAME;
            }
            // Loading runs in the constructor. A missing or unreadable file just leaves the
            // collection empty, because the result is not checked.
            LoadRegistration();
        }

        // ------------------------------------ Methods --------------------------------------
        /// <summary>
        /// Registriert eine Anzeige
        /// </summary>
        /// <param name="dispInfo"> die zu registrierende Anzeige.</param>
        /// <returns>bool, true wenn Registrieren erfolgreich</returns>
        public bool RegisterDisplay(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
            {
                throw new ArgumentNullException("dispInfo");
            }

            RegisteredDisplay regDisplay = new RegisteredDisplay() 
            { 
                Name = dispInfo.Name,
                Path = dispInfo.FullFileName                
            };

            regDisplay.DispImg = Tools.GetDispImagePath(dispInfo);

            // A duplicate by name or path adds nothing and returns false. A new entry is kept only
            // in memory until StoreRegistration is called.
            if (!_registerdDisplays.Contains(regDisplay))
            {
                _registerdDisplays.Add(regDisplay);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ermittelt, ob die Anzeige registriert ist.
        /// </summary>
        /// <param name="dispInfo">zu prüfende Anzeige.</param>
        /// <returns>bool, true wenn die Anzeige registriert ist</returns>
        public bool IsDisplayRegistered(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
            {
                throw new ArgumentNullException("dispInfo");
            }

            // Same equality rule as in RegisterDisplay: a match on name or on path is enough.
            RegisteredDisplay regDisplay = new RegisteredDisplay()
            {
                Name = dispInfo.Name,
                Path = dispInfo.FullFileName
            };

            return _registerdDisplays.Contains(regDisplay);
        }

        /// <summary>
        /// Speichert die Registrierungsinformation.
        /// </summary>
        /// <returns>bool, true wenn Speichern erfolgreich</returns>
        public bool StoreRegistration()
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForAssembly();

            // Directory checks run outside the try, so isolated storage errors here propagate as
            // exceptions. Write errors below return false.
            if (_dirName != String.Empty)
            {
                string[] dirList = isoStore.GetDirectoryNames(_dirName);

                // Sollte das Verzeichnis nicht exsistieren, muss es angelegt werden
                if (dirList.Length == 0)
                {
                    isoStore.CreateDirectory(_dirName);
                }
            }

            try
            {
                // FileMode.Create replaces the whole file with the current collection.
                using (var stream = new IsolatedStorageFileStream(
                    _fileName, FileMode.Create, isoStore))
                {

                    XmlSerializer formatter = new XmlSerializer(_registerdDisplays.GetType());
                    formatter.Serialize(stream, _registerdDisplays);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lädt die registrierten Displays aus ihren Displaydokumenten.
        /// </summary>
        public void LoadDisplays()
        {
            DisplayInfoStorage dispInfoStorage = new DisplayInfoStorage();

            List<string> notFound = new List<string>();

            DisplayInfo dispInfoRead;
            foreach (RegisteredDisplay regDisp in _registerdDisplays)
            {
                // Handlers of NewDisplay must not add or remove entries of this collection,
                // because it is being enumerated and modifying it throws.
                if (dispInfoStorage.Load(regDisp.Path, out dispInfoRead))
                {
                    // Der Bildpfad des Displays wird aktualisiert
                    regDisp.DispImg = Tools.GetDispImagePath(dispInfoRead);

                    OnNewDisplay(dispInfoRead);
                }
                else
                {
                    notFound.Add(regDisp.Path);
                }
            }

            // Falls von den registrierten Displays welche nicht geladen werden können,
            // wird erzwungenermassen eine Exception geworfen.  
            if (notFound.Count != 0)
            {
                // Paths that could not be loaded are collected and thrown together only after all
                // others are loaded and announced. Data["DispPath"] holds a List of string.
                Exception ex = new Exception();
                ex.Data.Add("DispPath", notFound);
                throw ex;
            }

        }


        /// <summary>
        /// Lädt die Registrerungsinformation.
        /// </summary>
        /// <returns>bool, true wenn Laden erfolgreich</returns>
        public bool LoadRegistration()
        {
            // The collection is cleared first, so on any failure it ends up empty rather than
            // keeping the old entries.
            _registerdDisplays.Clear();

            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForAssembly();

            try
            {
                using (var stream = new IsolatedStorageFileStream(
                    _fileName, FileMode.Open, isoStore))
                {
                    XmlSerializer formatter = new XmlSerializer(_registerdDisplays.GetType());

                    // DTDs are refused and no external resources are resolved while reading the
                    // registration file.
                    XmlReaderSettings settings = new XmlReaderSettings
                    {
                        DtdProcessing = DtdProcessing.Prohibit,
                        XmlResolver = null
                    };

                    RegisteredDispCollection dispListRead;
                    using (XmlReader reader = XmlReader.Create(stream, settings))
                    {
                        dispListRead = (RegisteredDispCollection)formatter.Deserialize(reader);
                    }

                    // dispListRead wird in _registerdDisplays geladen, damit das später noch mit Bindings
                    // arbeiten kann
                    foreach (RegisteredDisplay regDisp in dispListRead)
                    {
                        // Items are added one by one into the existing collection, so subscribers
                        // see a change per item. DispImg is recomputed from the path, replacing
                        // any stored value.
                        _registerdDisplays.Add(regDisp);
                        regDisp.DispImg = Tools.GetDispImagePath(regDisp.Path);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Benachrichtigt, dass ein neues Display geladen bzw. erzeugt wurde
        /// </summary>
        /// <param name="dispInfo">Die Daten der neuen Displays.</param>
        private void OnNewDisplay(DisplayInfo dispInfo)
        {
            // The handler is copied first so that an unsubscribe between the check and the call
            // cannot leave a null delegate to invoke.
            EventHandler<NewDisplayEventArgs> handler = _newDisplayHandler;

            // NewDisplay must have a subscriber before LoadDisplays runs. Otherwise the first
            // successfully loaded display throws and the loop stops.
            if (handler == null)
            {
                throw new InvalidOperationException(
                    "NewDisplay Event must have a listener");
            }
            handler(this, new NewDisplayEventArgs(dispInfo));
        }

    }

}
