/*
 * Base for gates with two integer inputs and one integer output; subclasses supply only the
 * arithmetic through calc. The pins are saved under P_IN1, P_IN2 and P_Q and restored from the
 * same keys, while the twoInLD visual handles display and drag-selection hit testing. On each
 * simulation step, unbound inputs read as 0 and calc runs. The output is written only when calc
 * succeeds and an output is bound. calc's success or failure becomes the block's return value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DrasaRia.PLFile;
using DrasaRia.PLFile.wordAPI;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	public abstract class gate_two_in_base : gate_en_eno_base
    {
        Main m;
		protected IOref_int p_IN1;
		protected IOref_int p_IN2;
		protected IOref_int p_Q;
		
		public gate_two_in_base ( rung Owner, gate_type Type, Main M )	: base ( Owner, Type )
		{
            m = M;
			// Each pin reference is given the rung's OnModified callback.
			p_IN1 = new IOref_int( Owner.OnModified);
			p_IN2 = new IOref_int( Owner.OnModified);
			p_Q = new IOref_int( Owner.OnModified);
            ld = new twoInLD(this);
		}

        public override void save(plfile_save file)
        {
            base.save(file);
            // The inputs are written through saveIfValid and the output through save, each under
            // its own key, matching the cases in load.
            p_IN1.saveIfValid(file, "P_IN1");
            p_IN2.saveIfValid(file, "P_IN2");
            p_Q.save(file, "P_Q");
        }

        public override bool load(string prop, plfile_load file)
        {
            switch (prop)
            {
                case "P_IN1":
                    // Reads an integer-typed IO reference from the file, with this program block's
                    // local variables in scope, and casts it to IO_int.
                    p_IN1.R = (IO_int)Sim.getIO(Sim.Type_int, file, Owner.Owner.ProgramBlock.LocalVariables);
                    return true;
                case "P_IN2":
                    p_IN2.R = (IO_int)Sim.getIO(Sim.Type_int, file, Owner.Owner.ProgramBlock.LocalVariables);
                    return true;
                case "P_Q":
                    p_Q.R = (IO_int)Sim.getIO(Sim.Type_int, file, Owner.Owner.ProgramBlock.LocalVariables);
                    return true;
            }
            // Any other key goes to the base so that the common gate properties still load.
            return base.load(prop, file);
        }

        /// <summary>
        /// Returns "??" when no gate type is set, and otherwise the type's TypeId, such as "SUB";
        /// subclasses may override it.
        /// </summary>
        public virtual String Name
        {
            get
            {
                if (Type == null) return "??";
                return Type.TypeId;
            }
        }

        public Main M
        {
            get
            {
                return m;
            }
        }

        public IOref_int P_IN1
        {
            get
            {
                return p_IN1;
            }
        }

        public IOref_int P_IN2
        {
            get
            {
                return p_IN2;
            }
        }

        public IOref_int P_Q
        {
            get
            {
                return p_Q;
            }
        }

        private twoInLD ld;

        public override FrameworkElement LD
        {
            get
            {
                return ld;
            }
        }

        public override void setSelectionDragLD(FrameworkElement reference, double x1, double y1, double x2, double y2, pin_base parent)
        {
            // The gate joins the rung's selected list only when its visual's bounds overlap the
            // drag rectangle.
            base.setSelectionDragLD(reference, x1, y1, x2, y2, parent);
            // Possibly my instance is in range
            if (ld.hitTest(reference, x1, y1, x2, y2))
            {
                // And my instance is now drag selected!
                Owner.SelectedLD.Add(this);
            }
        }

        /// <summary>
        /// Returning false means Q holds no valid result, as gate_div does for a zero divisor.
        /// </summary>
        protected abstract bool calc(short IN1, short IN2, out short Q);

		protected override bool simulateBlock ( object instChild, pin_base parent )
		{
            // Unbound inputs count as 0, so a SUB with only IN1 = 5 bound gives 5 - 0 = 5.
            short val1 = (P_IN1.R != null) ? P_IN1.R.Value: (short)0;
            short val2 = (P_IN2.R != null)? P_IN2.R.Value: (short)0;

            short erg;
            // When calc fails, the output keeps its previous value and the block returns false.
            if (calc(val1, val2, out erg))
            {
                if (P_Q.R != null)
                {
                    P_Q.R.Value = erg;
                }
                return true;
            }
            return false;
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
