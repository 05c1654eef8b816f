/*
 * Adds an increment/decrement block to the LDFBD ladder editor. The Main constructor finds the
 * LDFBD language among the simulator's language types, registers itself as an edit extension and
 * registers a gate_incdec_type creator. When an editor opens, beginEdit adds two register menu
 * commands, and each one builds a gate through that creator and sets its DEC flag. In simulation
 * the gate adds or subtracts one on the integer variable bound to P_Q, and save/load keep the flag
 * and that binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using plcsim;
using DrasaRia.PLFile;
using DrasaRia.PLFile.wordAPI;
using plcsim.LDFBD;

namespace plcsim.LDFBD_INCDEC
{
    public class Main : PLCsimPlugin, ldfbd_edit_extension
    {
        ldfbd_type lf;
        public Main(PLCsim Sim, plfile_load init)
            : base(Sim)
        {
            // Takes the first language type that is an ldfbd_type; if none is, lf stays null and
            // the check below throws.
            foreach (lang_type lt in Sim.Language_types)
            {
                if ((lf = lt as ldfbd_type) != null)
                {
                    break;
                }
            }
            if (lf == null)
                throw new Exception("Plugin LDFBD_INCDEC depends on plugin LDFBD");
            lf.The_plugin.Edit_extensions.Add(this);
            lf.The_plugin.AddGateCreator(new gate_incdec_type(this));
        }

        public ldfbd_type LF => lf;

        public void beginEdit(Editor newEdit)
        {
            Sim.Wnd.MergeResourceDictionary("/LDFBD_INCDEC;component/resources.xaml");
            // The false command makes increment gates, the true command decrement gates.
            newEdit.Cm_register.Items.Add(new cmd_incdec(newEdit, this, false));
            newEdit.Cm_register.Items.Add(new cmd_incdec(newEdit, this, true));
        }

        public void endEdit(Editor newEdit)
        {
        }
    }
    public class gate_incdec : gate_en_eno_base
    {
        Main m;
        IOref_int p_Q;
        bool dec;
        incdecLD ld;

        public gate_incdec(rung Owner, gate_type Type, Main M)
            : base(Owner, Type)
        {
            m = M;
            p_Q = new IOref_int(Owner.OnModified);
            ld = new incdecLD(this);
        }
        public override void save(plfile_save file)
        {
            base.save(file);
            // The DEC id is written only when set, so a loaded gate without it keeps the default
            // false and increments.
            if (DEC)
                file.writeId("DEC");
            p_Q.save(file, "P_Q");
        }

        public override bool load(string prop, plfile_load file)
        {
            switch (prop)
            {
                case "DEC":
                    DEC = true;
                    return true;
                case "P_Q":
                    // Resolves the saved integer reference against the owning program block's
                    // local variables.
                    p_Q.R = (IO_int)Sim.getIO(Sim.Type_int, file, Owner.Owner.ProgramBlock.LocalVariables);
                    return true;
                default:
                    return base.load(prop, file);
            }
        }
        public Main M => m;

        public IOref_int P_Q => p_Q;
        /// <summary>
        /// PropertyChanged fires only when the value actually changes.
        /// </summary>
        public bool DEC { get { return dec; } set { if (dec != value) { dec = value; OnPropertyChanged("DEC"); } } }
        public override FrameworkElement LD => ld;

        public override void setSelectionDragLD(FrameworkElement reference, double x1, double y1, double x2, double y2, pin_base parent)
        {
            base.setSelectionDragLD(reference, x1, y1, x2, y2, parent);
            if (ld.hitTest(reference, x1, y1, x2, y2))
            {
                Owner.SelectedLD.Add(this);
            }
        }

        protected override bool simulateBlock(object instChild, pin_base parent)
        {
            // With no variable bound, the block changes nothing but still reports true; otherwise
            // a value of 5 becomes 4 with DEC set and 6 without.
            if (p_Q.R != null)
            {
                if (dec)
                    p_Q.R.Value -= 1;
                else
                    p_Q.R.Value += 1;
            }
            return true;
        }
        protected override void monitorBlock(object instChild, pin_base parent)
        {
        }

        protected override object getInstDataBlock(pin_base parent)
        {
            // The gate keeps no per-instance data.
            return null;
        }
    }
    public class gate_incdec_type : gate_type
    {
        public Main m;
        public gate_incdec_type(Main M) : base(M.LF.The_plugin)
        {
            m = M;
        }
        public override gate create(rung Owner)
        {
            return new gate_incdec(Owner, this, m);
        }

        /// <summary>
        /// The command looks up the creator by this id, so it must stay "INCDEC".
        /// </summary>
        public override string TypeId => "INCDEC";
    }
    public class cmd_incdec : cmd_en_eno_base
    {
        readonly Main m;
        bool dec;

        public cmd_incdec(Editor Owner, Main M, bool dec) : base(Owner)
        {
            m = M;
            this.dec = dec;
        }
        public Main M => m;

        public bool DEC => dec;

        protected override gate_en_eno_base create(rung r)
        {
            // The command's flag is copied onto the new gate after creation.
            gate_incdec g = (gate_incdec)m.LF.The_plugin.GetGateCreator("INCDEC").create(owner.SelectedRung);
            g.DEC = dec;
            return g;
        }
    }
}
