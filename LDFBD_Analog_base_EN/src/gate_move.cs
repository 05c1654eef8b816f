/*
 * Gate that copies one integer input to one integer output, drawn by its own moveLD visual. Both
 * pin references are given the rung's OnModified callback. They are written under the keys P_IN
 * and P_Q and read back from the same keys, and any other key falls through to the base gate.
 * During simulation the input value, or 0 when no input is bound, is written to the output if one
 * is bound. The gate adds itself to the rung's drag selection when its visual overlaps the drag
 * rectangle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DrasaRia.PLFile;
using DrasaRia.PLFile.wordAPI;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	public class gate_move : gate_en_eno_base
	{
		Main m;
		private IOref_int p_IN;
		private IOref_int p_Q;
		
		public gate_move ( rung Owner, gate_type Type, Main M )	: base ( Owner, Type )
		{
			m = M;
			p_IN = new IOref_int( Owner.OnModified );
            p_Q = new IOref_int(Owner.OnModified);
            // The visual receives this gate as its owner so that its click handlers can change the
            // rung's selection.
            ld = new moveLD(this);
		}

        public override void save(plfile_save file)
        {
            base.save(file);
            p_IN.save(file, "P_IN");
            p_Q.save(file, "P_Q");
        }

        public override bool load(string prop, plfile_load file)
        {
            switch (prop)
            {
                case "P_IN":
                    // Reads an integer-typed IO reference from the file, with this program block's
                    // local variables in scope, and casts it to IO_int.
                    p_IN.R = (IO_int)Sim.getIO(Sim.Type_int, file, Owner.Owner.ProgramBlock.LocalVariables);
                    return true;
                case "P_Q":
                    p_Q.R = (IO_int)Sim.getIO(Sim.Type_int, file, Owner.Owner.ProgramBlock.LocalVariables);
                    return true;
            }
            // Keys other than P_IN and P_Q go to the base, so the common gate properties still
            // load.
            return base.load(prop, file);
        }

		public Main M
		{
			get
			{
				return m;
			}
		}

		public IOref_int P_IN
		{
			get
			{
				return p_IN;
			}
		}

		public IOref_int P_Q
		{
			get
			{
				return p_Q;
			}
		}

        private moveLD ld;

        public override FrameworkElement LD
        {
            get
            {
                return ld;
            }
        }

        public override void setSelectionDragLD(FrameworkElement reference, double x1, double y1, double x2, double y2, pin_base parent)
        {
            // After the base handling, the gate joins the rung's selected list only when its
            // visual's bounds overlap the drag rectangle.
            base.setSelectionDragLD(reference, x1, y1, x2, y2, parent);
            // Possibly my instance is in range
            if (ld.hitTest(reference, x1, y1, x2, y2))
            {
                // And my instance is now drag selected!
                Owner.SelectedLD.Add(this);
            }
        }

		protected override bool simulateBlock ( object instChild, pin_base parent )
		{
            // An unbound input reads as 0, so a MOVE with no input clears a bound output.
            short val = (P_IN.R != null) ? P_IN.R.Value : (short)0;

            if (P_Q.R != null)
            {
                P_Q.R.Value = val;
            }
			// Unlike DIV, MOVE has no failing case and always reports success.
			return true;
		}

        protected override void monitorBlock(object instChild, pin_base parent)
        {
        }

        protected override object getInstDataBlock(pin_base parent)
        {
            return null;
        }
    }
}
