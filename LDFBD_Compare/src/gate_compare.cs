/*
 * Comparison contact for ladder rungs that compares two integer operands and writes the result to
 * its single boolean output pin. It keeps itself in each operand's reference list, so deleting an
 * operand clears that operand here. save writes the mode as its enum name, and load maps that name
 * back. simulate and monitor compute the same result and copy the signal's status into bindable
 * properties for the LD view.
 */
using System;
using System.Collections.Generic;
using plcsim.LDFBD;
using System.Windows;

namespace plcsim.LDFBD_Compare
{
	public class gate_compare : gate,IO_reference,contactGate_bool
	{
		public enum compare_modes
		{
			LT,LE,NE,GT,GE,EQ
		}

		private Main m;
		/// <summary>
		/// Left at its default, LT, until a command or load sets it.
		/// </summary>
		private compare_modes mode;
		private pin_bool pin;
		private IO_int pa,pb;
		private compareLD ld;
		private bool selectedPinILD,selectedPinOLD;
		private bool statusLD,statusLDin,statusLDout;

		public gate_compare(rung Owner,gate_type Type,Main M) : base(Owner,Type)
		{
			m=M;
			Pin=new pin_bool(this,pin_base.direction.output);
			ld=new compareLD(this);
		}

		public override void save(DrasaRia.PLFile.plfile_save file)
		{
			base.save(file);
			file.writeId("pin");
			Pin.save(file);
			// The mode's name is written as a bare id, for example "GE", which load turns back
			// into compare_modes.GE.
			file.writeId(mode.ToString());
			// An operand is written only when it is set, so a loaded gate may have PA or PB still
			// null.
			if (pa!=null)
			{
				file.writeId("PA");
				PA.saveRef(file);
			}
			if (pb!=null)
			{
				file.writeId("PB");
				PB.saveRef(file);
			}
		}
		public override bool load(string prop,DrasaRia.PLFile.plfile_load file)
		{
			switch (prop)
			{
				case "pin": Pin.load(file); break;
				case "LT": Mode=compare_modes.LT; break;
				case "LE": Mode=compare_modes.LE; break;
				case "NE": Mode=compare_modes.NE; break;
				case "GT": Mode=compare_modes.GT; break;
				case "GE": Mode=compare_modes.GE; break;
				case "EQ": Mode=compare_modes.EQ; break;
				// Operands are resolved against the owning program block's local variables and
				// cast to IO_int.
				case "PA": PA=(IO_int)Sim.getIO(Sim.Type_int,file,this.Owner.Owner.ProgramBlock.LocalVariables); break;
				case "PB": PB=(IO_int)Sim.getIO(Sim.Type_int,file,this.Owner.Owner.ProgramBlock.LocalVariables); break;
				default: return base.load(prop,file);
			}
			return true;
		}

		public Main M { get { return m; } }
		public compare_modes Mode
		{
			get { return mode; }
			set { if (mode!=value) { mode=value; OnPropertyChanged("Mode"); } }
		}

		public pin_bool Pin { get { return pin; } set { if (pin!=value) { pin=value; OnPropertyChanged("Pin"); } } }
		public IO_int PA
		{
			get { return pa; }
			set
			{
				// Moves the back-reference from the old IO to the new one, so IO_deleted will be
				// called for the current operand and not the old one.
				if (pa!=value)
				{
					if (pa!=null)
						pa.References.Remove(this);
					pa=value;
					if (pa!=null)
						pa.References.Add(this);
					OnPropertyChanged("PA");
					Owner.OnModified();
				}
			}
		}
		public IO_int PB
		{
			get { return pb; }
			set
			{
				if (pb!=value)
				{
					if (pb!=null)
						pb.References.Remove(this);
					pb=value;
					if (pb!=null)
						pb.References.Add(this);
					OnPropertyChanged("PB");
					Owner.OnModified();
				}
			}
		}
		/// <summary>
		/// Clearing goes through the setters, so the reference list is updated and the rung is
		/// marked modified.
		/// </summary>
		public void IO_deleted(IO instance)
		{
			if (instance==pa)
				PA=null;
			if (instance==pb)
				PB=null;
		}
		public void IO_notify(IO instance,Reference_Reason reason) { }
		#region LD

		public override System.Windows.FrameworkElement LD { get { return ld; } }
		public bool SelectedPinILD
		{
			get { return selectedPinILD; }
			set { if (selectedPinILD!=value) { selectedPinILD=value; OnPropertyChanged("SelectedPinILD"); } }
		}
		public bool SelectedPinOLD
		{
			get { return selectedPinOLD; }
			set { if (selectedPinOLD!=value) { selectedPinOLD=value; OnPropertyChanged("SelectedPinOLD"); } }
		}
		public override void clearSelection()
		{
			base.clearSelection();
			SelectedPinILD=false;
			SelectedPinOLD=false;
		}
		public bool StatusLD
		{
			get { return statusLD; }
			set { if (statusLD!=value) { statusLD=value; OnPropertyChanged("StatusLD"); } }
		}
		public bool StatusLDin
		{
			get { return statusLDin; }
			set { if (statusLDin!=value) { statusLDin=value; OnPropertyChanged("StatusLDin"); } }
		}
		public bool StatusLDout
		{
			get { return statusLDout; }
			set { if (statusLDout!=value) { statusLDout=value; OnPropertyChanged("StatusLDout"); } }
		}
		/// <summary>
		/// When the output feeds a logic node, this pin is removed from its sources. If one
		/// connected source is left, the node is bypassed.
		/// </summary>
		public override void deleteLD()
		{
			if (Pin.Signal!=null)
			{
				logic l=Pin.Signal.Dst[0].Owner as logic;
				if (l!=null)
				{
					l.Src.Remove((pin_bool)Pin.Signal.Dst[0]);
					// With a single remaining branch, that branch's upstream pin is detached and
					// rewired straight to whatever followed the node.
					if (l.Src.Count==1 && l.Src[0].Signal!=null)
					{
						pin_base above=l.Src[0].Signal.Src;
						above.disconnect();
						// With nothing downstream, the bypass applies only if the node was the
						// rung's top gate. The upstream gate then becomes the top gate.
						if (l.Dst.Signal!=null)
						{
							pin_base below=l.Dst.Signal.Dst[0];
							below.disconnect();
							below.connect(above);
						}
						else if (l==Owner.Topgate)
							Owner.Topgate=above.Owner;
					}
				}
			}
			// The pin is disconnected last, because the splice above reads Pin.Signal.
			Pin.disconnect();
			if (Owner.Topgate==this)
				Owner.Topgate=null;
		}
		public override void setSelectionDragLD(FrameworkElement reference,double x1,double y1,double x2,double y2,pin_base parent)
		{
			if (ld.hitTest(reference,x1,y1,x2,y2))
				Owner.SelectedLD.Add(this);
		}

		#endregion
		#region Simulation

		public override void simulate(object instData,pin_base parent)
		{
			// A missing operand counts as 0, so with only PA = 5 set, GT gives 5 > 0 = true.
			short a=PA!=null ? PA.Value : (short)0;
			short b=PB!=null ? PB.Value : (short)0;
			bool test;
			switch (mode)
			{
				case compare_modes.LT: test=(a<b); break;
				case compare_modes.LE: test=(a<=b); break;
				case compare_modes.NE: test=(a!=b); break;
				case compare_modes.GT: test=(a>b); break;
				case compare_modes.GE: test=(a>=b); break;
				case compare_modes.EQ: test=(a==b); break;
				// Reached only if mode holds a value outside the six named members.
				default: throw new InvalidOperationException();
			}
			// This assumes the output pin is connected, because Pin.Signal is cast and written
			// without a null check.
			signal_bool s=(signal_bool)Pin.Signal;
			s.V=test;
			// The status properties feed the LD view. They are copied only when the owner shows
			// this instance.
			if (Owner.Owner.dispInstance)
			{
				StatusLD=s.V;
				StatusLDin=s.StatusLDin;
				StatusLDout=s.StatusLDout;
			}
		}
		/// <summary>
		/// Same computation as simulate, so monitoring also writes the comparison result into the
		/// output signal.
		/// </summary>
		public override void monitor(object instData,pin_base parent)
		{
			short a=PA!=null ? PA.Value : (short)0;
			short b=PB!=null ? PB.Value : (short)0;
			bool test;
			switch (mode)
			{
				case compare_modes.LT: test=(a<b); break;
				case compare_modes.LE: test=(a<=b); break;
				case compare_modes.NE: test=(a!=b); break;
				case compare_modes.GT: test=(a>b); break;
				case compare_modes.GE: test=(a>=b); break;
				case compare_modes.EQ: test=(a==b); break;
				default: throw new InvalidOperationException();
			}
			signal_bool s=(signal_bool)Pin.Signal;
			s.V=test;
			if (Owner.Owner.dispInstance)
			{
				StatusLD=s.V;
				StatusLDin=s.StatusLDin;
				StatusLDout=s.StatusLDout;
			}
		}
		/// <summary>
		/// Clears all three status flags so the view shows the contact as inactive once simulation
		/// stops.
		/// </summary>
		public override void stopSim(pin_base parent) { StatusLD=StatusLDin=StatusLDout=false; }
		public override object getInstData(pin_base parent) { return null; }

		#endregion
	}
}
