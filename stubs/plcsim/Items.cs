// Stand-in: the simulator host's base classes for plug-ins, their items and language strings.
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace plcsim {
	public class PLCsimItem : INotifyPropertyChanged {
		readonly PLCsim sim;

		public PLCsimItem(PLCsim Sim) { sim = Sim; }

		public PLCsim Sim { get { return sim; } }

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string propertyName) {
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public class PLCsimPlugin : PLCsimItem {
		protected LngInfo lng;

		public PLCsimPlugin(PLCsim Sim) : base(Sim) { }

		public LngInfo Lng { get { return lng; } }
	}

	/// <summary>
	/// A part's language strings: the embedded resources named baseName in the part's assembly.
	/// </summary>
	public class LngInfo : PLCsimItem {
		readonly ResourceManager resources;

		public LngInfo(PLCsim Sim, string baseName, Assembly assembly) : base(Sim) {
			resources = new ResourceManager(baseName, assembly);
		}

		public string GetString(string key) {
			return resources.GetString(key) ?? key;
		}
	}
}
