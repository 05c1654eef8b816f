// Stand-in: the simulator host that loads the parts. Only what the parts call, doing the plain
// work: it loads the parts named in the init text, keeps the type lists, config strings and the
// host's own IO, and runs the program of a new file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.ExceptionServices;
using DrasaRia.PLFile;

namespace plcsim {
	public class PLCsim : IDisposable, INotifyPropertyChanged {
		public enum runModes { stop, RUN, monitor }

		readonly Dictionary<string, string> config = new Dictionary<string, string>();
		readonly Dictionary<dataArea, Dictionary<uint, IO>> ownIO = new Dictionary<dataArea, Dictionary<uint, IO>>();
		object instData;
		bool showPhysicalIOName;
		internal bool printing;

		public PLCsim(IntPtr parentWindow) {
			ParentWindow = parentWindow;
			Type_bool = new datatype_plain(this, "BOOL", typeof(IO_bool));
			Type_int = new datatype_plain(this, "INT", typeof(IO_int));
			Datatypes.Add(Type_bool);
			Datatypes.Add(Type_int);
			Wnd = new mainWnd();
		}

		public IntPtr ParentWindow { get; private set; }
		public LngInfo Lng { get; private set; }
		public mainWnd Wnd { get; private set; }
		public datatype Type_bool { get; private set; }
		public datatype Type_int { get; private set; }

		public List<PLCsimPlugin> Plugins { get; } = new List<PLCsimPlugin>();
		public List<lang_type> Language_types { get; } = new List<lang_type>();
		public List<HWmodule_type> HWmodule_types { get; } = new List<HWmodule_type>();
		public List<datatype> Datatypes { get; } = new List<datatype>();
		public List<physicalIOgenerator> IO_generator { get; } = new List<physicalIOgenerator>();
		public transferRoutine Current_transferRoutine { get; set; }

		/// <summary>
		/// The program of the current file, made by fileNew in the first language.
		/// </summary>
		public pou Program { get; private set; }

		public void initLang() {
			Lng = new LngInfo(this, "plcsim.Res", typeof(PLCsim).Assembly);
		}

		/// <summary>
		/// The init text names the parts by assembly, each followed by a { } block that its Main
		/// receives as its init file, e.g. "HWC_DIO { 8 } LDFBD { }". They load in that order.
		/// </summary>
		public void Init(string init) {
			plfile_load file = new plfile_load(init);
			while (file.findNext()) {
				string name = file.readId();
				using (plfile_load block = file.startBlock(true)) {
					Type main = Assembly.Load(name).GetType("plcsim." + name + ".Main", true);
					try {
						Plugins.Add((PLCsimPlugin)Activator.CreateInstance(main, this, block));
					}
					catch (TargetInvocationException e) {
						ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
				}
			}
		}

		public void fileNew() {
			trySetRunMode(runModes.stop);
			foreach (physicalIOgenerator g in IO_generator) g.resetUnusedPhysical();
			Program = Language_types.Count > 0 ? new pou(this, "Main", Language_types[0]) : null;
		}

		#region run

		public runModes Run { get; private set; }

		public bool PrintOrRun { get { return printing || Run != runModes.stop; } }

		/// <summary>
		/// A start gives each variable its instance data and builds the program's; a stop ends the
		/// program's and the generators' simulation.
		/// </summary>
		public virtual void trySetRunMode(runModes runMode) {
			if (runMode == Run) return;
			if (Run != runModes.stop) {
				if (Program != null) Program.Lang.stopSim();
				foreach (physicalIOgenerator g in IO_generator) g.stopSim();
			}
			instData = null;
			if (runMode != runModes.stop && Program != null) {
				int index = 0;
				foreach (IO io in Program.LocalVariables) io.initInstData(index++);
				instData = Program.Lang.getInstData();
			}
			Run = runMode;
			OnPropertyChanged("Run");
			OnPropertyChanged("PrintOrRun");
		}

		/// <summary>
		/// One scan: simulated while running, only shown while monitoring.
		/// </summary>
		public void scan(double deltaT) {
			if (Program == null) return;
			if (Run == runModes.RUN) Program.Lang.simulate(deltaT, instData);
			else if (Run == runModes.monitor) Program.Lang.monitor(instData);
		}

		#endregion

		#region IO

		/// <summary>
		/// The generators first, else the host's own I and Q bits and D registers, made on first
		/// use and kept.
		/// </summary>
		public IO getIO(datatype type, dataArea area, uint nr) {
			foreach (physicalIOgenerator g in IO_generator) {
				IO io = g.getIO(type, area, nr);
				if (io != null) return io;
			}
			if (area != dataArea.I && area != dataArea.Q && area != dataArea.PLC_Integer_D) return null;
			Dictionary<uint, IO> list;
			if (!ownIO.TryGetValue(area, out list)) ownIO.Add(area, list = new Dictionary<uint, IO>());
			IO own;
			if (!list.TryGetValue(nr, out own)) {
				string name = (area == dataArea.PLC_Integer_D ? "D" : area.ToString()) + nr;
				own = area == dataArea.PLC_Integer_D ? (IO)new IO_int(Type_int, name, area, nr) : new IO_bool(Type_bool, name, area, nr);
				list.Add(nr, own);
			}
			return ofType(type, own);
		}

		/// <summary>
		/// The generators' automatic numbering.
		/// </summary>
		public IO getIO(datatype type, dataArea area) {
			foreach (physicalIOgenerator g in IO_generator) {
				IO io = g.getIO(type, area);
				if (io != null) return io;
			}
			return null;
		}

		/// <summary>
		/// Reads what IO.saveRef wrote; the empty string stands for no IO.
		/// </summary>
		public IO getIO(datatype type, plfile_load file, IEnumerable<IO> locals) {
			string name = file.readString();
			if (name == "") return null;
			IO io = findIO(type, name, locals);
			if (io == null) file.error(Lng.GetString("Err_LoadUnknown") + " " + name);
			return io;
		}

		/// <summary>
		/// Resolves a name: the local variables, then the generators' reserved names, then the
		/// host's own I, Q, D names and K constants. Null when nothing has the name.
		/// </summary>
		public IO findIO(datatype type, string name, IEnumerable<IO> locals) {
			if (locals != null)
				foreach (IO io in locals)
					if (io.Name == name) return ofType(type, io);
			foreach (physicalIOgenerator g in IO_generator)
				if (g.reservedName(name)) return ofType(type, g.getIO(name));
			if (name.Length < 2) return null;
			string letter = name.Substring(0, 1).ToUpperInvariant();
			uint nr;
			short k;
			if (letter == "K" && short.TryParse(name.Substring(1), out k))
				return ofType(type, new IO_int(Type_int, "K" + k, dataArea.PLC_Integer_K, 0) { Value = k });
			if (!uint.TryParse(name.Substring(1), out nr)) return null;
			switch (letter) {
				case "I": return getIO(type, dataArea.I, nr);
				case "Q": return getIO(type, dataArea.Q, nr);
				case "D": return getIO(type, dataArea.PLC_Integer_D, nr);
			}
			return null;
		}

		/// <summary>
		/// An IO of another type is handed over as its alternate where its type allows it.
		/// </summary>
		IO ofType(datatype type, IO io) {
			if (io == null || type == null || io.Type == type) return io;
			if (io.Type.canGetAlternateIO(type)) return io.getAlternateIO(type);
			throw new InvalidDatatypeException(type, io.Type);
		}

		public bool ShowPhysicalIOName {
			get { return showPhysicalIOName; }
			set { if (showPhysicalIOName != value) { showPhysicalIOName = value; OnPropertyChanged("ShowPhysicalIOName"); } }
		}

		#endregion

		#region native side

		public virtual string GetConfigString(string key) {
			string value;
			return config.TryGetValue(key, out value) ? value : null;
		}

		public virtual void SetConfigString(string key, string value) {
			config[key] = value;
		}

		public virtual bool allowClose() { return true; }
		public virtual bool notifyClose() { return true; }

		public void DisplayException(Exception e) {
			Console.Error.WriteLine(e);
		}

		public virtual void Dispose() {
			trySetRunMode(runModes.stop);
		}

		#endregion

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string propertyName) {
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
