/*
 * Holds one serializable brightness schedule entry: a dimmed switch time and a lighted switch
 * time, the brightness level for each, and whether the entry is active. Every value except
 * LastTimerAction is fixed at construction, and LastTimerAction stays writable.
 */
using System;

namespace DispManager.Components.DisplayBrightnessTimer
{
    [Serializable]
    public class BrightnessTimerItem
    {
        /// <summary>
        /// Holds a fixed date in the past until another value is assigned.
        /// </summary>
        private DateTime _lastTimerAction = new DateTime(1972, 12, 24, 0, 0, 0);

        public DateTime DimmedTime { get; private set; }
        public DateTime LightedTime { get; private set; }
        public int DimmedBrightness { get; private set; }
        public int LightedBrightness { get; private set; }
        public bool Enabled { get; private set; }
        public DateTime LastTimerAction
        {
            get { return _lastTimerAction; }
            set { _lastTimerAction = value; }
        }

        public BrightnessTimerItem(DateTime dimmedTime, DateTime lightedTime, 
            int dimmedBrightness, int lightedBrightness, bool enabled)
        {
            DimmedTime = dimmedTime;
            LightedTime = lightedTime;
            LightedBrightness = lightedBrightness;
            DimmedBrightness = dimmedBrightness;
            Enabled = enabled;
        }
        /// <summary>
        /// Copies the five schedule values but not LastTimerAction, so the copy starts again from
        /// the default date.
        /// </summary>
        public BrightnessTimerItem(BrightnessTimerItem item )
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            DimmedTime = item.DimmedTime;
            LightedTime = item.LightedTime;
            DimmedBrightness = item.DimmedBrightness;
            LightedBrightness = item.LightedBrightness;
            Enabled = item.Enabled;
        }
    }
}
