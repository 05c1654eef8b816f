/*
 * Base for gates with a growable list of integer inputs and one integer output; subclasses fold
 * the values through calc. A newly placed gate starts with two unbound inputs. During loading,
 * each saved P_IN entry instead appends one input in file order. save writes every input under the
 * same key P_IN, so the input order survives a round trip. P_IN is an ObservableCollection, which
 * raises change notifications as inputs are added or inserted. Simulation gathers the values of
 * bound inputs only, calls calc, and writes Q only on success.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using DrasaRia;
using DrasaRia.PLFile;
using DrasaRia.PLFile.wordAPI;
using plcsim.LDFBD;


namespace plcsim.LDFBD_Analog_base_EN
{
    public abstract class gate_variable_in_base : gate_en_eno_base
    {
        Main m;
        protected ObservableCollection<IOref_int> p_IN;
        protected IOref_int p_Q;

        public gate_variable_in_base(rung Owner, gate_type Type, Main M)
            : base(Owner, Type)
        {
            // The collection must exist before AddNewInputIO is called below.
            p_IN = new ObservableCollection<IOref_int>();
            m = M;
            // Defaults are skipped while loading, or a saved three-input ADD would come back with
            // five inputs: two blanks plus three from the file.
            if (!Owner.IsLoading)
            {
                AddNewInputIO(null, null);
                AddNewInputIO(null, null);
            }
            p_Q = new IOref_int(Owner.OnModified);
            ld = new variableInLD(this);
        }

        /// <summary>
        /// A null index appends the input; any other index inserts it there, shifting later inputs,
        /// and an out-of-range index makes Insert throw ArgumentOutOfRangeException. A null io
        /// creates an unbound input.
        /// </summary>
        public void AddNewInputIO(int? index, IO_int io)
        {
            // Each new reference is given the rung's OnModified callback and starts bound to io.
            IOref_int ioref = new IOref_int(Owner.OnModified) { R = io };
            if (!index.HasValue)
                p_IN.Add(ioref);
            else
                p_IN.Insert(index.Value, ioref);
        }

        public override void save(plfile_save file)
        {
            base.save(file);
            // Every input is written under the same key P_IN in list order, which is the order
            // load appends them back.
            foreach (IOref_int p in p_IN)
                p.save(file, "P_IN");
            p_Q.save(file, "P_Q");
        }

        public override bool load(string prop, plfile_load file)
        {
            switch (prop)
            {
                case "P_IN":
                    // Each P_IN entry appends one input, so the loaded list matches the saved
                    // order.
                    AddNewInputIO(null, (IO_int)Sim.getIO(Sim.Type_int, file, Owner.Owner.ProgramBlock.LocalVariables));
                    return true;
                case "P_Q":
                    p_Q.R = (IO_int)Sim.getIO(Sim.Type_int, file, Owner.Owner.ProgramBlock.LocalVariables);
                    return true;
            }
            // Any other key goes to the base so that the common gate properties still load.
            return base.load(prop, file);
        }

        public virtual String Name
        {
            get
            {
                // Returns "??" when no gate type is set, and otherwise the type's TypeId; the word
                // gates override this.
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

        public ObservableCollection<IOref_int> P_IN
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

        private variableInLD ld;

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
        /// calc receives the values of bound inputs only, possibly an empty list, and returns false
        /// when no valid result exists.
        /// </summary>
        protected abstract bool calc(List<short> values, out short Q);

        protected override bool simulateBlock(object instChild, pin_base parent)
        {
            List<short> values = new List<short>();
            foreach (IOref_int p in p_IN)
            {
                // Unbound inputs are skipped rather than read as 0, so ADD with inputs 3, unbound
                // and 4 gives 7, and MUL with 3 and one unbound input gives 3, not 0.
                if (p.R != null)
                {
                    values.Add(p.R.Value);
                }
            }
            short erg;
            // When calc fails, the output keeps its previous value and the block returns false.
            if (calc(values, out erg))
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
