/*
 * Holds the host name and port for a WCF service and checks them through IDataErrorInfo. Each
 * validation stores a per-field error flag, and HasInputError combines the two flags, so it
 * reflects only the checks that bindings have already run. Error messages come from a localized
 * resource set shared by all instances.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace DispManager.Dialogs.Data
{
    public class WcfServicePropertiesData : DlgDataBase, IDataErrorInfo
    {
        #region Fields
        /// <summary>
        /// Static, so every instance reads its error texts from the same resource set.
        /// </summary>
        static ResourceManager _res = new ResourceManager(
            "DispManager.Resources.LanguageResources.Local.WcfServicePropertiesDlgRes",
            typeof(App).Assembly);
        #endregion  
        #region Construction

        public WcfServicePropertiesData() { }
        #endregion
        private bool _hasInputError;
        /// <summary>
        /// False until a check fails. It is updated only when the indexer validates and raises no
        /// change notification.
        /// </summary>
        public bool HasInputError { get { return _hasInputError; } }
        private bool _portError;
        private bool _nameError;
       
        private string _hostName;
        /// <summary>
        /// WCF Host Name or hostany.
        /// </summary>
        public String HostName
        {
            get { return _hostName; }
            set
            {
                if (value != _hostName)
                {
                    _hostName = value;
                    RaisePropertyChanged("HostName");
                }
            }
        }

        private string _hostPort;
        /// <summary>
        /// WCF Host Port.
        /// </summary>
        public string HostPort
        {
            get { return _hostPort; }
            set
            {
                if (value != _hostPort)
                {
                    _hostPort = value;
                    RaisePropertyChanged("HostPort");
                }
            }
        }

        #region IDataErrorInfo Members

        public string Error
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Only HostPort and HostName are validated; asking for any other property name throws.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                switch(propertyName)
                {
                    case "HostPort":
                        return ValidateHostPort();
                    case "HostName":
                        return ValidateHostName();
                    default:
                        throw new NotSupportedException();
                }
            }
        }
        #endregion

        /// <summary>
        /// The combined flag is set only when at least one field failed its last check.
        /// </summary>
        void UpdateInputError()
        {
            _hasInputError = _portError || _nameError;
        }

        /// <summary>
        /// Checks in order: not empty, an integer, and within 1024 to 65535. For example, 80 gives
        /// the range message and 8080 passes. A null return means the value is valid.
        /// </summary>
        string ValidateHostPort()
        {
            string errMsg = null;
            if (HostPort == null || HostPort.Length == 0)
	        {
                _portError = true;
                errMsg = _res.GetString("ErrInvalidValue");
	        }
            else
            {
                int tmp;
                if (!Int32.TryParse(HostPort, out tmp))
                {
                    _portError = true;
                    errMsg = _res.GetString("ErrIntegerExpected");
                }
                else if (tmp < 1024 || tmp > 65535)
                {
                    _portError = true;
                    errMsg = string.Format(_res.GetString("ErrValueRange"), 1024, 65535);
                }
                else
                {
                    _portError = false;
                }
            }
            UpdateInputError();
            return errMsg;
        }

        /// <summary>
        /// Any non-empty name passes; no format check is made.
        /// </summary>
        string ValidateHostName()
        {
            string errMsg = null;
            if (HostName == null || HostName.Length == 0)
            {
                _nameError = true;
                errMsg = _res.GetString("ErrInvalidValue");
            }
            else
            {
                _nameError = false;
            }
            UpdateInputError();
            return errMsg;
        }
    }
}
