/*
 * An AND block whose output is true only when every input is connected and true. It also tracks
 * power flow in series. Power entering the output signal is handed to the first input, and each
 * input's StatusLDout feeds the next, so a row of contacts shows how far power reaches. An
 * unconnected input forces both the value and the power flow to false. Monitor repeats the walk
 * without reaching IO writes.
 */
using System.Windows;

namespace plcsim.LDFBD {
	//logical and
	public class logic_and: logic {
		andLD ld;

		public logic_and(rung Owner, gate_type Type): base(Owner, Type) {
			ld = new andLD(this);
		}
		
		public override FrameworkElement LD { get { return ld; } }
		
		public override void simulate(object instData, pin_base parent) {
			int cnt = Src.Count;
			bool v = true;
			// With no output connection, power is treated as present.
			bool ldin = Dst.Signal==null? true: ((signal_bool)Dst.Signal).StatusLDin;
			if (Owner.Owner.dispInstance) StatusLDin = ldin;
			for (int I=0; I<cnt; I++) {
				if (Src[I].Signal!=null) {
					((signal_bool)Src[I].Signal).StatusLDin = ldin;
					if (Src[I]!=parent) Src[I].Signal.simulate(((object[])instData)[I], Src[I]);
					if (!((signal_bool)Src[I].Signal).V) v = false;
					ldin = ((signal_bool)Src[I].Signal).StatusLDout;
				}
				else v = ldin = false;
			}
			if (Owner.Owner.dispInstance) StatusLDout = ldin;
			if (Dst.Signal!=null) {
				((signal_bool)Dst.Signal).V = v;
				if (Dst!=parent) Dst.Signal.simulate(((object[])instData)[cnt], Dst);
			}
		}
		
		public override void monitor(object instData, pin_base parent) {
			int cnt = Src.Count;
			bool v = true;
			bool ldin = Dst.Signal==null? true: ((signal_bool)Dst.Signal).StatusLDin;
			if (Owner.Owner.dispInstance) StatusLDin = ldin;
			for (int I=0; I<cnt; I++) {
				if (Src[I].Signal!=null) {
					((signal_bool)Src[I].Signal).StatusLDin = ldin;
					if (Src[I]!=parent) Src[I].Signal.monitor(((object[])instData)[I], Src[I]);
					if (!((signal_bool)Src[I].Signal).V) v = false;
					ldin = ((signal_bool)Src[I].Signal).StatusLDout;
				}
				else v = ldin = false;
			}
			if (Owner.Owner.dispInstance) StatusLDout = ldin;
			if (Dst.Signal!=null) {
				((signal_bool)Dst.Signal).V = v;
				if (Dst!=parent) Dst.Signal.monitor(((object[])instData)[cnt], Dst);
			}
		}
	}
	
	public class logic_and_type: gate_type {
		public logic_and_type(Main Owner): base(Owner) {}
		public override gate create(rung Owner) { return new logic_and(Owner, this); }
		public override string TypeId { get { return "AND"; } }
	}
}
