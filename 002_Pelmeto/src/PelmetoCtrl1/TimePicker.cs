/*
 * A time-of-day picker built from two combo boxes, hours 00–23 and minutes 00–59, where each
 * item's index equals its value. Setting SelectedTime runs ShowTime through the property's change
 * callback, which moves both boxes. When the user picks an item, TakeTime writes back the old date
 * plus the picked hour and minute.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PelmetoCtrl1
{
    /// <summary>
    /// Picks a time of day (hour and minute); SelectedTime keeps the date part it was given.
    /// </summary>
    public class TimePicker : UserControl
    {
        /// <summary>
        /// The default DateTime.Today is read once, when the type is first used, so a picker that
        /// is never given a value shows midnight of that day.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register("SelectedTime", typeof(DateTime), typeof(TimePicker),
                new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((TimePicker)d).ShowTime()));

        private readonly ComboBox _hours = new ComboBox { Width = 48 };
        private readonly ComboBox _minutes = new ComboBox { Width = 48 };
        private bool _showing;

        public TimePicker()
        {
            for (int i = 0; i < 60; i++)
            {
                if (i < 24)
                    _hours.Items.Add(i.ToString("00"));
                _minutes.Items.Add(i.ToString("00"));
            }
            _hours.SelectionChanged += (s, e) => TakeTime();
            _minutes.SelectionChanged += (s, e) => TakeTime();
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_hours);
            panel.Children.Add(new TextBlock { Text = ":", Margin = new Thickness(2, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(_minutes);
            Content = panel;
            // WPF runs no change callback for the default value, so the boxes are set here.
            ShowTime();
        }

        public DateTime SelectedTime
        {
            get { return (DateTime)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        private void ShowTime()
        {
            _showing = true;
            // _showing must be set because setting the hours raises SelectionChanged while the
            // minutes still hold the old value: going from 09:05 to 14:30 would otherwise write
            // back 14:05.
            _hours.SelectedIndex = SelectedTime.Hour;
            _minutes.SelectedIndex = SelectedTime.Minute;
            _showing = false;
        }

        private void TakeTime()
        {
            if (_showing || _hours.SelectedIndex < 0 || _minutes.SelectedIndex < 0)
                return;
            DateTime t = SelectedTime;
            // Comparing first keeps the seconds of an unchanged value; a real change drops them,
            // e.g. picking hour 7 at 10:45:30 gives 07:45:00 on the same date.
            if (t.Hour != _hours.SelectedIndex || t.Minute != _minutes.SelectedIndex)
                SelectedTime = t.Date.AddHours(_hours.SelectedIndex).AddMinutes(_minutes.SelectedIndex);
        }
    }
}
