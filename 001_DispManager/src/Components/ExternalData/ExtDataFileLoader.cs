using System;
using System.Linq;
using System.Text;
using System.IO;

namespace DispManager.Components.ExternalData {
	/// <summary>
	/// Load file contents. The file is read asynchronously.
	/// The file will not be opened for writing while reading.
	/// </summary>
	internal class ExtDataFileLoader {
		/// <summary>
		/// Sets up this instance.
		/// </summary>
		public ExtDataFileLoader() {
			// Starts with empty strings rather than null, so Error and FilePath can be read before
			// any load without a null check.
			Error = "";
			FilePath = "";
			Encoding = Encoding.Default;
		}

		/// <summary>
		/// Gets or sets the encoding of the file; Encoding.Default, the system ANSI code page, if not set.
		/// </summary>
		public Encoding Encoding { get; set; }

		/// <summary>
		/// Gets the path of the file to be loaded.
		/// </summary>
		/// <remarks>
		/// Only one file can be loaded at a time.
		/// </remarks>
		/// <exception cref="ArgumentNullException">
		/// FilePath is null.
		/// </exception>
		public string FilePath {
			get {
				return _filePath;
			}
			// Setting a new path clears any error left from the last load, so Error always refers
			// to the current path.
			set {
				if(value == null) {
					throw new ArgumentNullException();
				} else {
					_filePath = value;
					Error = "";
				}
			}
		}
		private string _filePath;

		/// <summary>
		/// Gets an error message in case a previous file load failed.
		/// </summary>
		public string Error { get; private set; }

		/// <summary>
		/// Gets a data string from the file.
		/// </summary>
		public string Data { get; private set; }

		/// <summary>
		/// Load identified file.
		/// </summary>
		public bool GetData() {
			// Runs synchronously on the calling thread; only this path stores the result in Error
			// and Data.
			DataLoadedEventArgs args = LoadFile(FilePath);
			Error = args.Error; Data = args.Data;
			return args.Result;
		}

		/// <summary>
		/// Load file with given file path and raise an Event when ready.
		/// </summary>
		/// <param name="filePath"></param>
		/// <exception cref="ArgumentNullException">
		/// File path is null.
		/// </exception>
		public bool GetDataAsync(string filePath) {
			if(filePath == null) {
				throw new ArgumentNullException("filePath");
			} else {
				// Only one asynchronous load at a time; a second call while busy returns false and
				// starts nothing.
				if(_isBusy) {
					return false;
				} else {
					_isBusy = true;
					Func<string, DataLoadedEventArgs> caller = new Func<string, DataLoadedEventArgs>(LoadFile);
					// The delegate is passed as state so the callback can call EndInvoke on the
					// same instance.
					caller.BeginInvoke(filePath, new AsyncCallback(GetDataAsyncDone), caller);
					return true;
				}
			}
		}

		public EventHandler<DataLoadedEventArgs> DataLoaded;

		private bool _isBusy;

		/// <summary>
		/// The event handler that is called when GetAsync() completes.
		/// </summary>
		/// <param name="ar">Signalizes if the asynchronous operation is completed.</param>
		private void GetDataAsyncDone(IAsyncResult ar) {
			// Get caller and layout file name
			Func<string, DataLoadedEventArgs> caller = (Func<string, DataLoadedEventArgs>)ar.AsyncState;
			// Get data of file
			DataLoadedEventArgs args = caller.EndInvoke(ar);
			// Runs on a thread-pool thread, so DataLoaded handlers must marshal to the UI
			// themselves. The busy flag is cleared only after the handlers return, so a handler
			// that calls GetDataAsync again gets false.
			OnDataLoaded(args);
			_isBusy = false;
		}

		/// <summary>
		/// Called when an external data source file has been loaded.
		/// </summary>
		/// <param name="args"></param>
		/// <exception cref="ArgumentNullException">
		/// args == null
		/// </exception>
		protected virtual void OnDataLoaded(DataLoadedEventArgs args) {
			if(args == null) {
				throw new ArgumentNullException("args");
			} else {
				if(DataLoaded != null) {
					DataLoaded(this, args);
				}
			}
		}

		/// <summary>
		/// Open file for reading.
		/// This operation should be called asynchronously!
		/// </summary>
		/// <param name="filePath"></param>
		private DataLoadedEventArgs LoadFile(string filePath) {
			string data = "";

			// Read text file to string
			try {
				// FileShare.Read lets other readers open the file while blocking writers until it
				// is closed.
				using(FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read)) {
					using(StreamReader reader = new StreamReader(stream, Encoding)) {
						data = reader.ReadToEnd();
						reader.Close();
						stream.Close();
					}
				}
			} catch(Exception ex) {
				DataLoadedEventArgs args1 = new DataLoadedEventArgs(false, "", ex.Message);
				return args1;
			}

			DataLoadedEventArgs args = new DataLoadedEventArgs(true, data, "");
			return args;

		}
	}
}
