/*
 * An output coil gate that receives a rung's result on its single input pin and writes it to a
 * bound IO. Simulation first pulls evaluation through the connected signal, then writes IO either
 * directly (Inverted XOR value) or in set/reset mode. The rung usually enters here as its top gate
 * with parent null. Each call spreads through Pin.Signal but skips the pin it came from. Deleting
 * the top gate hands the top role to a neighbouring gate.
 */
using System;
using System.Windows;
using System.Text;

namespace plcsim.LDFBD {
	public class OutGate_bool: IOgate_bool {
		outputLD ld;
		bool selectedPinLD;
		bool statusLD;
		
		public OutGate_bool(rung Owner, gate_type Type): base(Owner, Type) {
			Pin = new pin_bool(this, pin_base.direction.input);
			ld = new outputLD(this);
		}

		public override FrameworkElement LD { get { return ld; } }
		
		public override void connChanged(pin_base p) {
			base.connChanged(p);
			// The rung's top LD view depends on this gate's wiring, so it is refreshed when the
			// top gate's connections change.
			if (this == Owner.Topgate) Owner.OnPropertyChanged("TopLD");
		}
		
		public bool SelectedPinLD {
			get { return selectedPinLD; }
			set { if (selectedPinLD!=value) { selectedPinLD=value; OnPropertyChanged("SelectedPinLD"); } }
		}
		public override void clearSelection() {
			base.clearSelection();
			SelectedPinLD = false;
		}
		
		public bool StatusLD {
			get { return statusLD; }
			set { if (statusLD!=value) { statusLD=value; OnPropertyChanged("StatusLD"); } }
		}
		
		public override void deleteLD() {
			if (Owner.Topgate==this) {
				gate buf;
				if (Pin.Signal==null) buf=null;
				else if (Pin.Signal.Dst.Count>1) {
					int i = 0;
					while ((buf=Pin.Signal.Dst[i].Owner)==this) i++;
				}
				else buf = Pin.Signal.Src.Owner;
				Pin.disconnect();
				Owner.Topgate = buf;
			}
			else Pin.disconnect();
			Owner.OnPropertyChanged("Headline");
		}
		
		public override void setSelectionDragLD(FrameworkElement reference, double x1, double y1, double x2, double y2, pin_base parent) {
			// Drag selection travels back along the signal unless the call came from it.
			if (Pin.Signal!=null && Pin!=parent) Pin.Signal.setSelectionDragLD(reference, x1, y1, x2, y2, Pin);
			if (ld.hitTest(reference, x1, y1, x2, y2)) Owner.SelectedLD.Add(this);
		}
		
		public override void simulate(object instData, pin_base parent) {
			if (Pin.Signal!=null) {
				// The parent check stops the recursion from bouncing back to the caller.
				if (Pin!=parent) Pin.Signal.simulate(instData, Pin);
				if (IO!=null) {
					if (SetReset) {
						// Set/reset latches: with Inverted false, V true sets IO to true, and a
						// later V false leaves it true.
						if (((signal_bool)Pin.Signal).V) IO.Value = !Inverted;
					}
					else IO.Value = Inverted !=
						((signal_bool)Pin.Signal).V;
				}
				if (Owner.Owner.dispInstance)
					StatusLD = ((signal_bool)(Pin.Signal)).V;
			}
		}

		public override void monitor(object instData, pin_base parent) {
			if (Pin.Signal!=null) {
				// Monitor evaluates and displays but never writes IO.
				if (Pin!=parent) Pin.Signal.monitor(instData, Pin);
				if (Owner.Owner.dispInstance)
					StatusLD = ((signal_bool)(Pin.Signal)).V;
			}
		}
		public override object getInstData(pin_base parent) {
			// The instance data of the whole network behind this pin becomes the rung's slot.
			if (Pin.Signal!=null && Pin!=parent) return Pin.Signal.getInstData(Pin);
			return null;
		}
	
		public override void stopSim(pin_base parent) {
			StatusLD = false;
			if (Pin.Signal!=null && Pin!=parent) Pin.Signal.stopSim(Pin);
		}

		public override string getOutputText() {
			// Joins the non-empty OutputText of every gate on the signal's destination list: coils
			// showing "Y0" and "Y1" give "Y0, Y1". Without a connection it falls back on this
			// gate's own text.
			if (Pin.Signal!=null && Pin.Signal.Dst.Count>0) {
				StringBuilder sb = new StringBuilder();
				string s;
				foreach (pin_base p in Pin.Signal.Dst) {
					s = p.Owner.OutputText;
					if (s!="") {
						if (sb.Length>0) sb.Append(", ");
						sb.Append(s);
					}
				}
				return sb.ToString();
			}
			return OutputText;
		}
	}
	
	public class OutGate_bool_type : gate_type {
		public OutGate_bool_type(Main Owner): base(Owner) {}
		public override gate create(rung Owner) { return new OutGate_bool(Owner, this); }
		public override string TypeId { get { return "BoolOUT"; } }
	}
}
