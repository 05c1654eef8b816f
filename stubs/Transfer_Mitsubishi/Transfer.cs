// Stand-in: the Mitsubishi transfer plug-in that part 010 extends, with the PLC behind it as an
// in-memory image. It writes each rung of an LD/FBD program as bytes (its own versions of
// LDFBD_Mitsubishi's bit gates write their instructions), encodes the operands of the host's own
// areas and asks its IO routines for the others, and reads monitored values back from the image.
using System;
using System.Collections.Generic;
using plcsim.LDFBD;

namespace plcsim.Transfer_Mitsubishi {
	public class Main : PLCsimPlugin {
		ldfbd_type lf;
		LDFBD_Mitsubishi.Main lfm;

		public Main(PLCsim Sim, DrasaRia.PLFile.plfile_load init) : base(Sim) {
			foreach (lang_type l in Sim.Language_types)
				if ((lf = l as ldfbd_type) != null)
					break;
			if (lf == null)
				throw new Exception("Plugin Transfer_Mitsubishi depends on plugin LDFBD");
			foreach (PLCsimPlugin p in Sim.Plugins)
				if ((lfm = p as LDFBD_Mitsubishi.Main) != null)
					break;
			if (lfm == null)
				throw new Exception("Plugin Transfer_Mitsubishi depends on plugin LDFBD_Mitsubishi");
			Sim.Current_transferRoutine = new transfer(Sim);
			lf.The_plugin.AddGateCreator(new InGate_bool_type(this));
			lf.The_plugin.AddGateCreator(new OutGate_bool_type(this));
			lf.The_plugin.AddGateCreator(new logic_and_type(this));
			lf.The_plugin.AddGateCreator(new logic_or_type(this));
		}

		public ldfbd_type LF { get { return lf; } }
		public LDFBD_Mitsubishi.Main LFM { get { return lfm; } }
	}

	/// <summary>
	/// Encodes the operands that the routine takes; the monitoring calls come around a monitor.
	/// </summary>
	public interface IOtransferRoutine {
		bool IOtransfer(IO io, transfer tr);
		void InitIOtransfer(transfer tr);
		void InitIOmonitor(transfer tr);
		void IOmonitor(transfer tr);
		void EndIOmonitor(transfer tr);
	}

	public static class comwrapper {
		/// <summary>
		/// Contact bits, one byte each.
		/// </summary>
		public const int MI_CONT = 1;
		/// <summary>
		/// Current values, two bytes each, low byte first.
		/// </summary>
		public const int MI_REG = 2;
		public const int MI_FAIL = -1;
	}

	public class MonitorCommunicationFailedException : Exception {
		public MonitorCommunicationFailedException() : base("Monitoring the PLC failed") { }
	}

	/// <summary>
	/// The PLC's memory: one byte array per device letter and kind (MI_CONT, MI_REG).
	/// </summary>
	public class plcImage {
		readonly Dictionary<Tuple<short, int>, byte[]> areas = new Dictionary<Tuple<short, int>, byte[]>();

		public byte[] this[short device, int type] {
			get { byte[] a; return areas.TryGetValue(Tuple.Create(device, type), out a) ? a : null; }
			set { areas[Tuple.Create(device, type)] = value; }
		}
	}

	public class transfer : transferRoutine {
		List<byte> rung;

		public transfer(PLCsim Sim) : base(Sim) { }

		public List<IOtransferRoutine> IOtransferRoutines { get; } = new List<IOtransferRoutine>();

		/// <summary>
		/// The bytes of each rung written, in order.
		/// </summary>
		public List<byte[]> Rungs { get; } = new List<byte[]>();

		/// <summary>
		/// Whether the PLC takes the A-series form of the instructions.
		/// </summary>
		public bool IsAsys { get; set; }

		public plcImage PLC { get; } = new plcImage();

		public void startRung() { rung = new List<byte>(); }
		public void writeRung(byte b) { rung.Add(b); }
		public void endRung() { Rungs.Add(rung.ToArray()); rung = null; }

		/// <summary>
		/// The letters of the host's own areas.
		/// </summary>
		static readonly Dictionary<dataArea, char> ownAreas = new Dictionary<dataArea, char> {
			{ dataArea.I, 'I' }, { dataArea.Q, 'Q' }, { dataArea.PLC_Integer_D, 'D' }, { dataArea.PLC_Integer_K, 'K' }
		};

		/// <summary>
		/// Writes an operand of the host's own areas as its letter and a 16-bit number, low byte
		/// first (a K constant's value, else the IO's number), the form part 010 writes T and C in.
		/// Any other operand goes to the first routine that takes it.
		/// </summary>
		public void transferIO(IO io) {
			char letter;
			if (io != null && io.Owner == null && ownAreas.TryGetValue(io.Area, out letter)) {
				int value = io.Area == dataArea.PLC_Integer_K ? ((IO_int)io).Value : (int)io.Nr;
				writeRung((byte)letter);
				writeRung((byte)(value & 0xff));
				writeRung((byte)((value >> 8) & 0xff));
				return;
			}
			foreach (IOtransferRoutine r in IOtransferRoutines)
				if (r.IOtransfer(io, this)) return;
			throw new InvalidOperationException("No transfer for " + (io == null ? "??" : io.Name));
		}

		/// <summary>
		/// An instruction's 2-byte code.
		/// </summary>
		public void writeInstruction(instruction code) {
			writeRung((byte)code);
			writeRung(0);
		}

		public void writeInstruction(instruction code, IO operand) {
			writeInstruction(code);
			transferIO(operand);
		}

		/// <summary>
		/// The inputs of an AND or OR as LDFBD_Mitsubishi's getIL lists them: the first input's
		/// source writes itself; a later contact folds into one instruction with its operand, any
		/// other later source writes itself and is merged with the block instruction.
		/// </summary>
		public void transferInputs(logic g, instruction plain, instruction inverted, instruction block) {
			bool first = true;
			foreach (pin_bool P in g.Src)
				if (P.Signal != null && P.Signal.Src != null) {
					LDFBD_Mitsubishi.InGate_bool contact = P.Signal.Src.Owner as LDFBD_Mitsubishi.InGate_bool;
					if (first || contact == null) {
						P.Signal.Src.Owner.transfer(P.Signal.Src, this);
						if (!first) writeInstruction(block);
					}
					else writeInstruction(contact.Inverted ? inverted : plain, contact.IO);
					first = false;
				}
		}

		public void InitIOtransfer() {
			Rungs.Clear();
			foreach (IOtransferRoutine r in IOtransferRoutines) r.InitIOtransfer(this);
		}

		/// <summary>
		/// Writes every rung that has a top gate, starting from that gate. A timer or counter
		/// leaves a rung open for what its output feeds; where that is nothing, it is not written.
		/// </summary>
		public void transferProgram(ldfbd prg) {
			InitIOtransfer();
			foreach (rung r in prg.Rungs) {
				if (r.Topgate == null) continue;
				startRung();
				r.Topgate.transfer(null, this);
				if (rung.Count > 0) endRung();
			}
		}

		public void InitIOmonitor() { foreach (IOtransferRoutine r in IOtransferRoutines) r.InitIOmonitor(this); }
		public void IOmonitor() { foreach (IOtransferRoutine r in IOtransferRoutines) r.IOmonitor(this); }
		public void EndIOmonitor() { foreach (IOtransferRoutine r in IOtransferRoutines) r.EndIOmonitor(this); }
	}

	/// <summary>
	/// A block of monitored elements read in one request: numbers Value to the last one, each
	/// size bytes at address + number * size of the device's memory of that kind.
	/// </summary>
	public class ioInfo<T> where T : IO {
		readonly short device;
		readonly int type, size, address;
		uint last;

		ioInfo(short Device, int Type, int Size, int Address, uint First) {
			device = Device; type = Type; size = Size; address = Address; Value = last = First;
		}

		public uint Value { get; private set; }
		public List<T> ios { get; } = new List<T>();
		public byte[] Data { get; private set; }

		/// <summary>
		/// Groups the sorted numbers into blocks that span at most span numbers.
		/// </summary>
		public static List<ioInfo<T>> makeList(SortedDictionary<uint, T> list, short device, int type, int size, int address, int span) {
			List<ioInfo<T>> res = new List<ioInfo<T>>();
			ioInfo<T> cur = null;
			foreach (KeyValuePair<uint, T> p in list) {
				if (cur == null || p.Key - cur.Value >= span) res.Add(cur = new ioInfo<T>(device, type, size, address, p.Key));
				cur.ios.Add(p.Value);
				cur.last = p.Key;
			}
			return res;
		}

		/// <summary>
		/// Reads the block from the PLC into Data; MI_FAIL where the PLC has no such memory.
		/// </summary>
		public int ReadIo(transfer tr) {
			byte[] memory = tr.PLC[device, type];
			long start = address + (long)Value * size, count = (last - Value + 1) * (long)size;
			if (memory == null || start + count > memory.Length) return comwrapper.MI_FAIL;
			Data = new byte[count];
			Array.Copy(memory, start, Data, 0, count);
			return (int)count;
		}
	}
}
