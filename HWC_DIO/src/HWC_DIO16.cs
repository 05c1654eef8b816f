/*
 * Base for the 16-point digital modules, which bind sixteen boolean IO points to consecutive
 * addresses starting at IOBase in the data area the subclass passes in. Setting IOBase, either
 * from the slot number or from a saved value, looks up every address again through the simulator
 * and refreshes the displayed range. Save writes only IOBase, which the loading constructor reads
 * back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using plcsim;
using DrasaRia.PLFile;

namespace plcsim.HWC_DIO {

	public abstract class HWC_DIO16_type : HWmodule_type {

		public readonly Main plugin;

		public HWC_DIO16_type(PLCsim sim, Main plugin) : base(sim) {
			this.plugin = plugin;
		}
	}

	public abstract class HWC_DIO16 : HWmodule {

		public readonly dataArea area;

		protected uint ioBase;
		protected IO_bool[] io = new IO_bool[16];

		public HWC_DIO16(HWmodule_type Type, HWslot Slot, dataArea Area) : base(Type, Slot) {

			area = Area;
			// The default places each slot in its own 16-point block, so slot 3 starts at address
			// 48.
			IOBase = Slot.SlotNr * 16; // set initial IO Base
		}

		public HWC_DIO16(HWmodule_type Type, HWslot Slot, dataArea Area, plfile_load f) : base(Type, Slot) {

			area = Area;
			IOBase = f.readUI32();
		}

		public override void save(plfile_save f) {
			f.writeUI32(IOBase);
		}

		public uint IOBase {
			get { return ioBase; }
			set {
				ioBase = value;

				// reload all IO's
				for (uint a = 0; a < 16; a++) {
					// Rebinds point a to address ioBase+a, so a base of 32 covers addresses 32 to
					// 47.
					setIO(a, Sim.getIO(Sim.Type_bool, area, ioBase + a));
				}
			}
		}

		public void setIO(uint nr, IO value) {
			// A change notification is raised only when a point is bound to a different IO object.
			if (io[nr] != value) {
				// If the IO found is not an IO_bool, the point becomes null, and DisplayIOBase
				// shows "??" for it.
				io[nr] = value as IO_bool;
				OnPropertyChanged("DisplayIOBase");
			}
		}

		public override string DisplayIOBase {
			// Shows only the first and last point names, for example the names of addresses 32 and
			// 47 for base 32.
			get { return String.Format("{0}\n...\n{1}", io[0] == null ? "??" : io[0].Name, io[15] == null ? "??" : io[15].Name); }
		}

		public override FrameworkElement Settings {
			get { return new Settings(this); }
		}
	}
}
