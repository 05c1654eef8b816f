// Stand-in: the word API of the simulator host's file library.
using System;
using System.ComponentModel;
using plcsim;

namespace DrasaRia.PLFile.wordAPI {
	/// <summary>
	/// A reference to an INT IO that a block keeps; changing it calls back its owner and tells of
	/// the change of R.
	/// </summary>
	public class IOref_int : INotifyPropertyChanged {
		readonly Action changed;
		IO_int r;

		public IOref_int(Action Changed) { changed = Changed; }

		public event PropertyChangedEventHandler PropertyChanged;

		public IO_int R {
			get { return r; }
			set {
				if (r != value) {
					r = value;
					if (changed != null) changed();
					if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("R"));
				}
			}
		}

		/// <summary>
		/// Writes key and the reference; no IO is written as the empty name.
		/// </summary>
		public void save(plfile_save file, string key) {
			file.writeId(key);
			if (r != null) r.saveRef(file);
			else file.writeString("");
		}

		public void saveIfValid(plfile_save file, string key) {
			if (r != null) save(file, key);
		}
	}
}
