using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using DispManager.Components.DisplayBrightnessTimer;

namespace DispManager.Components.Storage
{
    /// <summary>
    /// BrightnessTimerItemStorage class saves and loads an instance of BrightnessTimerItem
    /// </summary>
    internal class BrightnessTimerItemStorage : BinaryIsolatedStorage
    {
        /// <summary>
        /// FILE_NAME is the file name for storing the BrightnessTimerItem
        /// </summary>
        private const string FILE_NAME = "BrightnessTimerItem";

        /// <summary>
        /// Initializes a new instance of the BrightnessTimerItemStorage class
        /// </summary>
        public BrightnessTimerItemStorage()
        {
            this.FileName = FILE_NAME;
        }

        /// <summary>
        /// Stores an instance of BrightnessTimerItem in user isolated storage
        /// </summary>
        /// <param name="item">The BrightnessTimerItem</param>
        /// <returns>True if file stored else false</returns>
        public bool Store(BrightnessTimerItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            return base.StoreObject(item);
        }

        /// <summary>
        /// Loads the BrightnessTimerItem from user isolated storage
        /// </summary>
        /// <param name="item">Gets the BrightnessTimerItem</param>
        /// <returns>True if restored from isolated storage else false</returns>
        public bool Load(out BrightnessTimerItem item)
        {
            item = null;

            object _obj;
            if (base.LoadObject(out _obj) == true)
            {
                // The cast throws InvalidCastException if the stored object is not a
                // BrightnessTimerItem.
                item = (BrightnessTimerItem)_obj;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// returns the default BrightnessTimerItem
        /// </summary>
        /// <returns>Default BrightnessTimerItem</returns>
        public static BrightnessTimerItem DefaultItem()
        {
            BrightnessTimerItem _item = new BrightnessTimerItem(
                new DateTime(1972, 12, 24, 0, 0, 0),
                new DateTime(1972, 12, 24, 0, 0, 0),
                0, 1, false);
            return _item;
        }
    }
}
