/*
 * Output module that packs the states of its sixteen boolean points into two bytes of process
 * data; point 0 goes to bit 0 of the first byte.
 */
using System;
using plcsim;
using DrasaRia.PLFile;

namespace plcsim.HWC_DIO {

	public class HWC_DO16 : HWC_DIO16 {

		public HWC_DO16(HWmodule_type Type, HWslot Slot) : base(Type, Slot, dataArea.Q) { }
		public HWC_DO16(HWmodule_type Type, HWslot Slot, plfile_load f) : base(Type, Slot, dataArea.Q, f) { }

		public override void IOCopyOut(byte[] data, int offset) {

			// set all outputs
			for (int a = 0; a < 2; a++) {
				// Starting from 0 means any point that is false leaves its bit cleared. With only
				// points 0 and 9 true, the bytes written are 0x01 and 0x02.
				byte v = 0;
				for (int b = 0; b < 8; b++)
					if (io[a * 8 + b].Value) v |= (byte)(1 << b);

				data[offset + a] = v;
			}
		}
		/// <summary>
		/// The output start offset is read from the simulation stream, and two bytes are reserved.
		/// </summary>
		public override void startSim(plfile_load fs) {
			IOstartOut = fs.readUI32(); // offset for IO
			IOcountOut = 2; // 16 io
		}
	}
}
