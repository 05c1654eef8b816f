// Stand-in: the transfer plug-in's own versions of LDFBD_Mitsubishi's contact, coil, AND and OR,
// registered in their place. Each writes what that part's getIL writes for it, as an instruction
// code and its operand; where getIL asks a source for its IL, the transfer asks it to transfer.
using plcsim.LDFBD;

namespace plcsim.Transfer_Mitsubishi {
	/// <summary>
	/// The instruction codes: LD, OUT and RST as part 010 writes them, the others the stand-in's own.
	/// </summary>
	public enum instruction : byte { LD, LDI, AND, ANI, OR, ORI, ANB, ORB, OUT, OUTI, SET, RST }

	public class InGate_bool : LDFBD_Mitsubishi.InGate_bool {
		public InGate_bool(rung Owner, gate_type Type) : base(Owner, Type) { }

		/// <summary>
		/// The load; what consumes it is the part of the gate this contact feeds.
		/// </summary>
		public override void transfer(pin_base parent, transferRoutine tr) {
			((transfer)tr).writeInstruction(Inverted ? instruction.LDI : instruction.LD, IO);
		}
	}

	public class InGate_bool_type : LDFBD_Mitsubishi.InGate_bool_type {
		public InGate_bool_type(Main M) : base(M.LFM) { }
		public override gate create(rung Owner) { return new InGate_bool(Owner, this); }
	}

	public class OutGate_bool : LDFBD_Mitsubishi.OutGate_bool {
		public OutGate_bool(rung Owner, gate_type Type) : base(Owner, Type) { }

		/// <summary>
		/// On top, the coil first writes through its signal, as part 010 does: the source, then the
		/// other coils on the signal, each reached through it writing only its own instruction.
		/// </summary>
		public override void transfer(pin_base parent, transferRoutine tr) {
			if (parent == null && Pin.Signal != null) Pin.Signal.transfer(Pin, tr);
			((transfer)tr).writeInstruction(SetReset ? (Inverted ? instruction.RST : instruction.SET) : (Inverted ? instruction.OUTI : instruction.OUT), IO);
		}
	}

	public class OutGate_bool_type : LDFBD_Mitsubishi.OutGate_bool_type {
		public OutGate_bool_type(Main M) : base(M.LFM) { }
		public override gate create(rung Owner) { return new OutGate_bool(Owner, this); }
	}

	public class logic_and : LDFBD_Mitsubishi.logic_and {
		public logic_and(rung Owner, gate_type Type) : base(Owner, Type) { }

		public override void transfer(pin_base parent, transferRoutine tr) {
			((transfer)tr).transferInputs(this, instruction.AND, instruction.ANI, instruction.ANB);
		}
	}

	public class logic_and_type : LDFBD_Mitsubishi.logic_and_type {
		public logic_and_type(Main M) : base(M.LFM) { }
		public override gate create(rung Owner) { return new logic_and(Owner, this); }
	}

	public class logic_or : LDFBD_Mitsubishi.logic_or {
		public logic_or(rung Owner, gate_type Type) : base(Owner, Type) { }

		public override void transfer(pin_base parent, transferRoutine tr) {
			((transfer)tr).transferInputs(this, instruction.OR, instruction.ORI, instruction.ORB);
		}
	}

	public class logic_or_type : LDFBD_Mitsubishi.logic_or_type {
		public logic_or_type(Main M) : base(M.LFM) { }
		public override gate create(rung Owner) { return new logic_or(Owner, this); }
	}
}
