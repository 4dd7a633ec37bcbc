using System.Windows;

namespace DispManager.Dialogs.ValidationRules
{
	// This framework class is used for storing a range for some kind of
	// Integer input boxes.
	public class IntRange : FrameworkElement
	{
		/// <summary>
		/// Both bounds default to 0 and neither is checked against the other, so Min greater than
		/// Max is allowed.
		/// </summary>
		public static readonly DependencyProperty MinProperty = DependencyProperty.Register(
			"Min", typeof(int), typeof(IntRange), new UIPropertyMetadata(0));
		public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
			"Max", typeof(int), typeof(IntRange), new UIPropertyMetadata(0));

		/// <summary>
		/// These are dependency properties so that the range can be set by a binding in XAML.
		/// </summary>
		public int Min
		{
			get
			{
				return (int)GetValue(MinProperty);
			}
			set
			{
				SetValue(MinProperty, value);
			}
		}

		public int Max
		{
			get
			{
				return (int)GetValue(MaxProperty);
			}
			set
			{
				SetValue(MaxProperty, value);
			}
		}
	}
}
