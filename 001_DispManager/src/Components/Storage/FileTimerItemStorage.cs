using System;
using System.Collections.Generic;
using DispManager.Components.DataFileTimer;

namespace DispManager.Components.Storage
{
    // ------------------------ class FileTimerItemStorage ------------------------------
    /// <summary>
    /// Die Klasse Klasse verwaltet den Speicher der FileTimerItems und liest/schreibt
    /// die Items aus dem Datenspeicher. 
    /// </summary>
    class FileTimerItemStorage : BinaryIsolatedStorage
    {
        // ------------------------------------------ Const -----------------------------------------------
        const string FILE_NAME = "FileTimerItems";
    
        // ----------------------------------- Constructors -----------------------------------------------
        /// <summary>
        /// erzeugt eine Instanz von <see cref="FileTimerItemStorage"/> 
        /// </summary>
        public FileTimerItemStorage()
        {
            // The base constructor has already run and created the product directory in the store,
            // so only the file name is set here.
            FileName = FILE_NAME;
        }


        // ---------------------------------------  Methods -----------------------------------------------
        /// <summary>
        /// Speichert die FileTimer-Liste im Datenspeicher
        /// </summary>
        /// <remarks>Das Object muss serialisierbar sein (= Binary Serializable) </remarks>
        /// <param name="itemList">Die zu serialisierende FileTimerItem-Liste.</param>
        /// <returns>bool, true wenn Speichern erfolgreich</returns>
        public bool Store(List<FileTimerItem> itemList)
        {
            if (itemList == null)
            {
                throw new ArgumentNullException("itemList");
            }

            // A null list throws, and serialization errors return false with Error set.
            return StoreObject(itemList);
        }

        /// <summary>
        /// Lädt das FileTimer-Liste aus dem Datenspeicher
        /// </summary>
        /// <param name="itemList">FileTimerItem-Liste.</param>
        /// <returns>bool, true wenn Laden erfolgreich</returns>
        public bool Load(out List<FileTimerItem> itemList)
        {
            // itemList is never null on return. On failure, for example when no file has been
            // stored yet, it is an empty list.
            itemList = new List<FileTimerItem>();
            object objRead;
            if (LoadObject(out objRead))
            {
                // This cast lies outside the catch in LoadObject, so a file holding another type
                // throws InvalidCastException instead of returning false.
                itemList = (List<FileTimerItem>)objRead;
                return true;
            }
            else
            {
                return false;
            }
        }



    }

}
