namespace DispManager.DisplayWizard.Data {
	/// <summary>
	/// Class for data used in Store- and UseLayoutWiz -> Dialog Blocks
	/// </summary>
	internal class StoreData : DispManager.WizardBase.WizardDataBase {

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

	}

}
