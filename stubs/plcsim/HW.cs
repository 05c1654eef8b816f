// Stand-in: the simulator host's hardware configuration: slots and the module types of the parts.
using System.Windows;
using DrasaRia.PLFile;

namespace plcsim {
	public class HWslot : PLCsimItem {
		public HWslot(PLCsim Sim, uint Nr) : base(Sim) { SlotNr = Nr; }

		public uint SlotNr { get; private set; }
	}

	public abstract class HWmodule_type : PLCsimItem {
		public HWmodule_type(PLCsim Sim) : base(Sim) { }

		public abstract string TypeId { get; }
		public abstract string DisplayName { get; }
		public abstract HWmodule create(HWslot Slot);
		public abstract HWmodule create(HWslot Slot, plfile_load f);
	}

	public abstract class HWmodule : PLCsimItem {
		public HWmodule(HWmodule_type Type, HWslot Slot) : base(Type.Sim) {
			this.Type = Type;
			this.Slot = Slot;
		}

		public HWmodule_type Type { get; private set; }
		public HWslot Slot { get; private set; }

		/// <summary>
		/// Where the module's bytes start in the process image and how many it has, set by startSim.
		/// </summary>
		public uint IOstartIn, IOcountIn, IOstartOut, IOcountOut;

		public virtual void save(plfile_save f) { }
		public virtual string DisplayIOBase { get { return ""; } }
		public abstract FrameworkElement Settings { get; }
		public virtual void startSim(plfile_load fs) { }
		public virtual void IOCopyIn(byte[] data, int offset) { }
		public virtual void IOCopyOut(byte[] data, int offset) { }
	}
}
