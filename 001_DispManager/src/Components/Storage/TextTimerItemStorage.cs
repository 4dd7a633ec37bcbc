/*
 * Saves and loads the whole text timer item list as one serialized object through the
 * BinaryIsolatedStorage base, under a fixed file name set in the constructor.
 */
namespace DispManager.Components.Storage
{
    using System;
    using System.Collections.Generic;

    using DispManager.Components.OnlineTextTimer;

    internal class TextTimerItemStorage : BinaryIsolatedStorage
    {
        private const string FILE_NAME = "TextTimerItems";

        public TextTimerItemStorage()
        {
            FileName = FILE_NAME;
        }

        public bool Store(List<TextTimerItem> itemList)
        {
            if (itemList == null)
            {
                throw new ArgumentNullException("itemList");
            }
            return StoreObject(itemList);
        }

        public bool Load(out List<TextTimerItem> itemList)
        {
            // On failure the out list is a new empty list, never null; on success the loaded
            // object is cast, which throws if it is not a TextTimerItem list.
            itemList = new List<TextTimerItem>();
            object loadObject;
            if (LoadObject(out loadObject))
            {
                itemList = (List<TextTimerItem>)loadObject;
                return true;
            }
            return false;
        }
    }
}
