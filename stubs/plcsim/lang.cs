// Stand-in: the simulator host's program blocks and the languages the parts add.
using System.Collections.ObjectModel;
using DrasaRia.PLFile;

namespace plcsim {
	public class pou : PLCsimItem {
		public pou(PLCsim Sim, string Name, lang_type Type) : base(Sim) {
			this.Name = Name;
			LocalVariables = new ObservableCollection<IO>();
			Lang = Type.Create(this);
		}

		public string Name { get; private set; }
		public ObservableCollection<IO> LocalVariables { get; private set; }
		public lang Lang { get; private set; }
	}

	public abstract class lang_type : PLCsimItem {
		public lang_type(PLCsim Sim) : base(Sim) { }

		public abstract string Name { get; }
		public abstract string Id { get; }
		public abstract lang Create(pou p);
	}

	public abstract class lang : PLCsimItem {
		public lang(pou p, lang_type type) : base(p.Sim) {
			ProgramBlock = p;
			Type = type;
		}

		public pou ProgramBlock { get; private set; }
		public lang_type Type { get; private set; }

		public virtual bool IsEmpty { get { return false; } }
		public abstract editWnd edit();
		public abstract void save(plfile_save file);
		public abstract void load(plfile_load file);
		public abstract object getInstData();
		public abstract void simulate(double deltaT, object instData);
		public abstract void stopSim();

		/// <summary>
		/// Shows the state of a running PLC without writing IO.
		/// </summary>
		public virtual void monitor(object instData) { }
	}

	/// <summary>
	/// How programs reach a real PLC; a part sets the current one.
	/// </summary>
	public abstract class transferRoutine : PLCsimItem {
		public transferRoutine(PLCsim Sim) : base(Sim) { }
	}
}
