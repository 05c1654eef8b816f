/*
 * An OR block whose output is true if any connected input is true. Unconnected inputs are ignored,
 * and with none connected the result is false. Unlike AND, every input receives the same incoming
 * power flag, as parallel branches do. The block's own outgoing status is that flag AND the
 * result. It also keeps two pin-side selection flags that are cleared with the base selection.
 */
using System.Windows;

namespace plcsim.LDFBD {
	//logical or
	public class logic_or: logic {
		orLD ld;
		bool selectedPinILD;
		bool selectedPinOLD;

		public logic_or(rung Owner, gate_type Type): base(Owner, Type) {
			ld = new orLD(this);
		}
		
		public override FrameworkElement LD { get { return ld; } }
		
		public bool SelectedPinILD {
			get { return selectedPinILD; }
			set { if (selectedPinILD!=value) { selectedPinILD=value; OnPropertyChanged("SelectedPinILD"); } }
		}
		public bool SelectedPinOLD {
			get { return selectedPinOLD; }
			set { if (selectedPinOLD!=value) { selectedPinOLD=value; OnPropertyChanged("SelectedPinOLD"); } }
		}
		public override void clearSelection() {
			base.clearSelection();
			SelectedPinILD = SelectedPinOLD = false;
		}
		
		public override void simulate(object instData, pin_base parent) {
			int cnt = Src.Count;
			bool v = false;
			bool ldin = Dst.Signal==null? true: ((signal_bool)Dst.Signal).StatusLDin;
			for (int I=0; I<cnt; I++) {
				if (Src[I].Signal!=null) {
					((signal_bool)Src[I].Signal).StatusLDin = ldin;
					if (Src[I]!=parent) Src[I].Signal.simulate(((object[])instData)[I], Src[I]);
					if (((signal_bool)Src[I].Signal).V) v = true;
				}
			}
			if (Owner.Owner.dispInstance) {
				StatusLDin = ldin;
				// With ldin true and inputs false and true, v is true and StatusLDout is true.
				// With ldin false, StatusLDout is false whatever the inputs.
				StatusLDout = ldin && v;
			}
			if (Dst.Signal!=null) {
				((signal_bool)Dst.Signal).V = v;
				// The output's instance data sits after all input slots, at index cnt.
				if (Dst!=parent) Dst.Signal.simulate(((object[])instData)[cnt], Dst);
			}
		}

		public override void monitor(object instData, pin_base parent) {
			int cnt = Src.Count;
			bool v = false;
			bool ldin = Dst.Signal==null? true: ((signal_bool)Dst.Signal).StatusLDin;
			for (int I=0; I<cnt; I++) {
				if (Src[I].Signal!=null) {
					((signal_bool)Src[I].Signal).StatusLDin = ldin;
					if (Src[I]!=parent) Src[I].Signal.monitor(((object[])instData)[I], Src[I]);
					if (((signal_bool)Src[I].Signal).V) v = true;
				}
			}
			if (Owner.Owner.dispInstance) {
				StatusLDin = ldin;
				StatusLDout = ldin && v;
			}
			if (Dst.Signal!=null) {
				((signal_bool)Dst.Signal).V = v;
				if (Dst!=parent) Dst.Signal.monitor(((object[])instData)[cnt], Dst);
			}
		}
	}
	public class logic_or_type: gate_type {
		public logic_or_type(Main Owner): base(Owner) {}
		public override gate create(rung Owner) { return new logic_or(Owner, this); }
		public override string TypeId { get { return "OR"; } }
	}
}
