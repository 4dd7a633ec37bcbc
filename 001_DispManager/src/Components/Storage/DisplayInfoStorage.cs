using System;
using System.IO;
using System.Drawing.Imaging;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml.Serialization;

//---------------------- scope DispManager.Components.Storage --------------
namespace DispManager.Components.Storage
{
    // ------------------------- class DisplayInfoStorage ----------------------
    /// <summary>
    /// Die Klasse speichert <see cref="DisplayInfo"/> in Dateien und liest diese wieder aus
    /// </summary>
    class DisplayInfoStorage
    {

        // ------------------------------------------ Methods ----------------------------------------------
        /// <summary>
        /// Speichert <see cref="DisplayInfo"/> im Datenspeicher
        /// </summary>
        /// <remarks>Das Object muss serialisierbar sein</remarks>
        /// <param name="filePath"> Der Dateipfad</param>
        /// <param name="dispInfo"> Die zu serialisierende <see cref="DisplayInfo"/> </param>
        /// <returns>bool, true wenn Speichern erfolgreich</returns>
        public bool Store(string filePath, DisplayInfo dispInfo)
        {
            if (dispInfo == null)
            {
                throw new ArgumentNullException("dispInfo");
            }

            try
            {
                using (var stream = new FileStream(filePath, FileMode.Create))
                {
                    // Sollte der Dateipfad des DisplayInfos nicht der filePath entsprechen, wird
                    // dieser Angepasst um es einheitliche Identifier des Displays zu haben.
                    if (dispInfo.FullFileName != filePath)
                    {
                        dispInfo.FullFileName = filePath;
                    }

                    BinaryFormatter formatter = new BinaryFormatter();
                    string version = dispInfo.Version;

                    formatter.Serialize(stream, version);
                    formatter.Serialize(stream, dispInfo);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;

        }
 
        /// <summary>
        /// Läd <see cref="DisplayInfo"/> aus dem Speicher.
        /// </summary>
        /// <param name="filePath">der Dateipfad</param>
        /// <param name="dispInfo">Erstellt eine neue Instanz von <see cref="DisplayInfo"/> und gibt diese
        /// bei erfolgreichem Laden im out-Parameter zurück.</param>
        /// <returns>bool, true wenn Laden erfolgreich</returns>
        public bool Load(string filePath, out DisplayInfo dispInfo) 
        {
            dispInfo = null;
            try
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // only allow the types of the stored display
                    formatter.Binder = new StorageTypeBinder();
                    string version = (string)formatter.Deserialize(stream);
                    dispInfo = (DisplayInfo)formatter.Deserialize(stream);


                    // Sollte der Dateipfad des DisplayInfos nicht der filePath entsprechen, wird
                    // dieser Angepasst um es einheitliche Identifier des Displays zu haben.
                    if (dispInfo.FullFileName != filePath)
                    {
                        dispInfo.FullFileName = filePath;
                    }


                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }

}
