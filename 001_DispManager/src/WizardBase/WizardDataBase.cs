using System;
using System.ComponentModel;
using System.Diagnostics;

namespace DispManager.WizardBase
{
	public abstract class WizardDataBase : INotifyPropertyChanged
	{
		//=========================================================================
		//  Public members
		//=========================================================================
		
        // PropertyChanged event
        public event PropertyChangedEventHandler PropertyChanged;

		// PropertyChanged event helper
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// Subscribers are not copied first, so a handler removed on another thread between the
			// check and the call could fail.
			if(PropertyChanged != null)
			{
				PropertyChanged(this, e);
			}
		}

		// Raise PropertyChanged event internally
		protected void RaisePropertyChanged(string propertyName)
		{
			// Construct PropertyChangedEventArgs
			PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);

			OnPropertyChanged(e);
		}

		// Sets a backing field and raises PropertyChanged only when the value changes.
		protected void SetProperty<T>(ref T field, T value, string propertyName)
		{
			if(System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
				return;
			field = value;
			RaisePropertyChanged(propertyName);
		}

        // Used to warn against invalid names by rasing an exception in debug mode.
        [Conditional("DEBUG"), DebuggerStepThrough]
        protected void VerifyPropertyName(string propertyName)
        {
            // See if arg is valid
            if(String.IsNullOrEmpty(propertyName) == true)
            {
                // Null or empty names are allowed; WPF reads an empty name as "all properties
                // changed".
                return;
            }

            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if(TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                // The setter is private, so subclasses can only turn on throwing by overriding
                // this property.
                if(ThrowOnInvalidPropertyName)
                {
                    throw new ArgumentException(msg);
                }
            }
        }

        // If subclasses want to throw exception they can set this property to true
        protected virtual bool ThrowOnInvalidPropertyName
        {
            // Defaults to false, so an invalid name in a debug build is only detected and does not
            // throw unless a subclass overrides this.
            get;
            private set;
        }
	}
}
