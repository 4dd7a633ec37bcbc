using System.ComponentModel;
using System.IO;
using System.Resources;

namespace DispManager.DisplayWizard.Data {
	/// <summary>
	/// Class for data used in Store- and UseLayoutWiz -> Dialog Blocks
	/// </summary>
	internal class StoreData : DispManager.WizardBase.WizardDataBase, IDataErrorInfo {

		/// <summary>
		/// Gets or sets the absolute file path.
		/// </summary>
		public string FilePath {
			get { return _filePath; }
			set {
				// Setting the same value again raises no PropertyChanged.
				if(value == _filePath) return;
				_filePath = value;
				RaisePropertyChanged("FilePath");
			}
		}
		private string _filePath;

		/// <summary>
		/// The path must name an existing folder (read by the path box's ValidatesOnDataErrors).
		/// </summary>
		public string this[string columnName] {
			get {
				if(columnName != "FilePath") return null;
				if(string.IsNullOrEmpty(_filePath)) return _res.GetString("msgErrEmptyPath");
				if(!Directory.Exists(_filePath)) return _res.GetString("msgErrPathNotExistent");
				return null;
			}
		}

		public string Error {
			get { return this["FilePath"]; }
		}

		private static ResourceManager _res = new ResourceManager(
			"DispManager.Resources.LanguageResources.Local.FilePathValidationRuleRes", typeof(StoreData).Assembly);
	}

}
