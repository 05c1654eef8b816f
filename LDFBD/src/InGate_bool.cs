/*
 * An input contact that turns a bound IO value into the boolean signal on its single output pin.
 * In simulate and monitor it writes Inverted XOR the IO value onto that signal. When the owning
 * ldfbd has dispInstance set, it also copies the signal's value and power-flow flags into bindable
 * properties for the LD view. Deleting it can collapse the logic block it fed: if only one input
 * would remain, the block is bypassed by wiring that input's source straight to the block's
 * downstream pin. It keeps no instance data of its own.
 */
using System.Windows;

namespace plcsim.LDFBD {
	public class InGate_bool: IOgate_bool, contactGate_bool {
		inputLD ld;
		bool selectedPinILD;
		bool selectedPinOLD;
		bool statusLD;
		bool statusLDin;
		bool statusLDout;
		
		public InGate_bool(rung Owner, gate_type Type): base(Owner, Type) {
			// The contact drives a signal, so its only pin is an output.
			Pin = new pin_bool(this, pin_base.direction.output);
			ld = new inputLD(this);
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
			// Clears both pin-side highlights along with the base selection.
			SelectedPinILD = SelectedPinOLD = false;
		}
		
		public bool StatusLD {
			get { return statusLD; }
			set { if (statusLD!=value) { statusLD=value; OnPropertyChanged("StatusLD"); } }
		}
		public bool StatusLDin {
			get { return statusLDin; }
			set { if (statusLDin!=value) { statusLDin=value; OnPropertyChanged("StatusLDin"); } }
		}
		public bool StatusLDout {
			get { return statusLDout; }
			set { if (statusLDout!=value) { statusLDout=value; OnPropertyChanged("StatusLDout"); } }
		}
		
		public override void deleteLD() {
			if (Pin.Signal!=null) {
				// Only the first destination of the signal is checked for a logic block to shrink.
				if (Pin.Signal.Dst[0].Owner is logic) {
					logic g = (logic)Pin.Signal.Dst[0].Owner;
					g.Src.Remove((pin_bool)Pin.Signal.Dst[0]);
					// With one input left the block is bypassed: for example, an AND with two
					// inputs loses this contact, and its remaining input's source pin buf_out is
					// reconnected directly to the pin the AND's output fed.
					if (g.Src.Count==1 && g.Src[0].Signal!=null) {
						pin_base buf_out = g.Src[0].Signal.Src;
						buf_out.disconnect();
						if (g.Dst.Signal!=null) {
							pin_base buf_in = g.Dst.Signal.Dst[0];
							buf_in.disconnect();
							buf_in.connect(buf_out);
						}
						else {
							// If the shrunken block had no outgoing connection and was the rung's
							// top gate, the gate behind the remaining input becomes the top gate.
							if (g==Owner.Topgate) Owner.Topgate = buf_out.Owner;
						}
					}
				}
			}
			Pin.disconnect();
			if (Owner.Topgate==this) Owner.Topgate = null;
		}
		
		public override void setSelectionDragLD(FrameworkElement reference, double x1, double y1, double x2, double y2, pin_base parent) {
			if (ld.hitTest(reference, x1, y1, x2, y2)) Owner.SelectedLD.Add(this);
		}

		public override void simulate(object instData, pin_base parent) {
			if (Pin.Signal==null) return;
			((signal_bool)Pin.Signal).V = Inverted !=
				(IO==null? false: IO.Value);
			// Status properties are only refreshed when the owning ldfbd has dispInstance set.
			if (Owner.Owner.dispInstance) {
				StatusLD = ((signal_bool)Pin.Signal).V;
				StatusLDin = ((signal_bool)Pin.Signal).StatusLDin;
				StatusLDout = ((signal_bool)Pin.Signal).StatusLDout;
			}
		}
		
		public override void monitor(object instData, pin_base parent) {
			if (Pin.Signal==null) return;
			((signal_bool)Pin.Signal).V = Inverted !=
				(IO==null? false: IO.Value);
			if (Owner.Owner.dispInstance) {
				StatusLD = ((signal_bool)Pin.Signal).V;
				StatusLDin = ((signal_bool)Pin.Signal).StatusLDin;
				StatusLDout = ((signal_bool)Pin.Signal).StatusLDout;
			}
		}
		
		public override object getInstData(pin_base parent) {
			// Returns null, so the caller's instance-data slot for this contact stays empty.
			return null;
		}

		public override void stopSim(pin_base parent) {
			// Clears the displayed power-flow state when simulation ends.
			StatusLD = StatusLDin = StatusLDout = false;
		}
	}
	
	public class InGate_bool_type : gate_type {
		public InGate_bool_type(Main Owner): base(Owner) {}
		public override gate create(rung Owner) { return new InGate_bool(Owner, this); }
		public override string TypeId { get { return "BoolIN"; } }
	}
}
