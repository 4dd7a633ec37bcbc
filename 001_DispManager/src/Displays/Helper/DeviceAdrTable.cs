using System;
using System.Collections.Generic;

namespace DispManager.Displays.Helper
{
    /// <summary>
    /// Pairs the devices of a board (e.g. its numeric displays) with their bus addresses, by
    /// position, in the order given to Init.
    /// </summary>
    public class DeviceAdrTable<T>
    {
        private readonly List<string> _adr = new List<string>();
        private readonly List<T> _devices = new List<T>();

        /// <summary>
        /// Replaces the table; adr[i] is the address of devices[i].
        /// </summary>
        public void Init(string[] adr, T[] devices)
        {
            if (adr == null)
                throw new ArgumentNullException("adr");
            if (devices == null)
                throw new ArgumentNullException("devices");
            if (adr.Length != devices.Length)
                throw new ArgumentException("adr and devices must have the same length");

            _adr.Clear();
            _adr.AddRange(adr);
            _devices.Clear();
            _devices.AddRange(devices);
        }

        public T[] GetDevices()
        {
            return _devices.ToArray();
        }

        /// <summary>
        /// Address of one device; a device not in the table throws.
        /// </summary>
        public string GetAdr(T device)
        {
            int index = _devices.IndexOf(device);
            if (index < 0)
                throw new ArgumentException("device not in table", "device");
            return _adr[index];
        }

        /// <summary>
        /// All addresses, in table order.
        /// </summary>
        public string[] GetAdr()
        {
            return _adr.ToArray();
        }
    }
}
