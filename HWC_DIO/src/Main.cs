/*
 * Plugin entry point that registers the input and output module types with the simulator. If the
 * init data holds a further entry, one byte from it sets adressRange.
 */
using plcsim;
using DrasaRia.PLFile;

namespace plcsim.HWC_DIO {

	public class Main : PLCsimPlugin {

		public Main(PLCsim Sim, plfile_load init) : base(Sim) {

			Sim.HWmodule_types.Add(new HWC_DI16_type(Sim, this));
			Sim.HWmodule_types.Add(new HWC_DO16_type(Sim, this));

			if (init.findNext()) {
				adressRange = init.readUI8();
			}
		}

		/// <summary>
		/// This is the number of 16-point blocks that Settings offers as base addresses.
		/// </summary>
		public readonly uint adressRange = 16;
	}
}
