/*
 * Input module that turns two bytes of process data into the states of its sixteen boolean points;
 * point 0 comes from bit 0 of the first byte and point 15 from bit 7 of the second.
 */
using System;
using plcsim;
using DrasaRia.PLFile;

namespace plcsim.HWC_DIO {

	public class HWC_DI16 : HWC_DIO16 {

		public HWC_DI16(HWmodule_type Type, HWslot Slot) : base(Type, Slot, dataArea.I) { }
		public HWC_DI16(HWmodule_type Type, HWslot Slot, plfile_load f) : base(Type, Slot, dataArea.I, f) { }

		public override void IOCopyIn(byte[] data, int offset) {
			// Byte a feeds points a*8 to a*8+7. For example, 0x05 at offset+1 sets points 8 and 10
			// true and points 9 and 11 to 15 false.
			for (int a = 0; a < 2; a++) {
				byte v = data[offset + a];
				for (int b = 0; b < 8; b++)
					io[a * 8 + b].Value = (v & (1 << b)) != 0;
			}
		}

		/// <summary>
		/// Only the input side is claimed here. The start offset is read from the simulation
		/// stream, and two bytes are reserved.
		/// </summary>
		public override void startSim(plfile_load fs) {
			IOstartIn = fs.readUI32(); // offset for IO
			IOcountIn = 2; // 16 io
		}
	}
}
