/*
 * Declares two string attached properties, HeaderText and BodyText, each defaulting to an empty
 * string. They come with the static Get and Set accessors WPF looks for on attached properties, so
 * XAML can attach tooltip header and body text to any DependencyObject.
 */
namespace DispManager.Components.UI
{
    using System;
    using System.Windows;

    class MyTooltipData : DependencyObject
    {
        /// <summary>
        /// Registered as attached, so each value is stored on the target object passed to the
        /// accessors, not on a MyTooltipData instance.
        /// </summary>
        public static readonly DependencyProperty HeaderTextProperty =
            DependencyProperty.RegisterAttached("HeaderText", typeof(String),
            typeof(MyTooltipData), new PropertyMetadata(""));

        public static readonly DependencyProperty BodyTextProperty =
            DependencyProperty.RegisterAttached("BodyText", typeof(String),
            typeof(MyTooltipData), new PropertyMetadata(""));

        #region Member functions

        /// <summary>
        /// Each of the four accessors rejects a null target with ArgumentNullException. A null text
        /// is handed to SetValue as it is.
        /// </summary>
        public static void SetHeaderText(DependencyObject d, string text)
        {
            if (d == null)
            {
                throw new ArgumentNullException("d");
            }

            d.SetValue(MyTooltipData.HeaderTextProperty, text);
        }

        public static string GetHeaderText(DependencyObject d)
        {
            if (d == null)
            {
                throw new ArgumentNullException("d");
            }

            return (string)d.GetValue(MyTooltipData.HeaderTextProperty);
        }

        public static void SetBodyText(DependencyObject d, string text)
        {
            if (d == null)
            {
                throw new ArgumentNullException("d");
            }

            d.SetValue(MyTooltipData.BodyTextProperty, text);
        }

        public static string GetBodyText(DependencyObject d)
        {
            if (d == null)
            {
                throw new ArgumentNullException("d");
            }

            return (string)d.GetValue(MyTooltipData.BodyTextProperty);
        }

        #endregion
    }
}
