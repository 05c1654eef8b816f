/*
 * Implements a ladder-diagram counter block with IN, RST and Q pins, a counter variable that can
 * hold shared count state, and a preset variable. gate_counter_type creates the gates. Each gate
 * saves and reloads its pins and variable references, registers with the variables it uses, and
 * draws through a counterLD view. In simulation it walks its connected signals, counts rising
 * edges on IN, clears on RST and drives Q when the count reaches the preset; monitor shows
 * existing state without counting. getInstData lays out the per-instance array that simulate and
 * monitor read back in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using plcsim;
using plcsim.LDFBD;
using DrasaRia.PLFile;

namespace plcsim.LDFBD_Mitsubishi_TimerCounter
{
    public class gate_counter_type : gate_type
    {
        public Main m;
        public gate_counter_type(Main M)
            : base(M.LF.The_plugin)
        {
            this.m = M;
        }
        public override gate create(rung Owner)
        {
            return new gate_counter(Owner, this, m);
        }
        public override string TypeId { get { return "Counter_M"; } }
    }

    public class gate_counter : gate, IO_reference
    {
        private Main m;
        #region Store
        /// <summary>
        /// Counter variable. When it is set, slot 0 of its InstData holds the count in place of
        /// this gate's own data, so gates naming the same counter share one count.
        /// </summary>
        private IO_counter io;
        /// <summary>
        /// Preset variable; null counts as a preset of 0.
        /// </summary>
        private IO_int pv;
        private pin_bool pin_in;
        private pin_bool pin_Q;
        private pin_bool pin_RST;
        #endregion

        #region LD
        private counterLD ld;

        private bool selectedPinQLD;
        private bool selectedPinINLD;
        private bool selectedPinRSTLD;

        /// <summary>
        /// Status values shown in the diagram while simulating or monitoring; statusTE is the fill
        /// fraction cv/pv.
        /// </summary>
        private bool statusLDin;
        private bool statusLDrst;
        private bool statusLDout;
        private double statusTE;
        #endregion

        public gate_counter(rung Owner, gate_type Type, Main M)
            : base(Owner, Type)
        {
            this.m = M;
            Pin_in = new pin_bool(this, pin_base.direction.input);
            Pin_Q = new pin_bool(this, pin_base.direction.output);
            Pin_RST = new pin_bool(this, pin_base.direction.input);
            ld = new counterLD(this);
        }

        #region save/load
        /// <summary>
        /// Pins are written under Q, IN and RST. The IO and PV keys appear only when a variable is
        /// assigned, and load reads each key back by name and passes any other key to the base.
        /// </summary>
        public override void save(plfile_save file)
        {
            base.save(file);
            file.writeId("Q"); Pin_Q.save(file);
            file.writeId("IN"); Pin_in.save(file);
            file.writeId("RST"); Pin_RST.save(file);
            if (io != null)
            {
                file.writeId("IO");
                io.saveRef(file);
            }
            if (pv != null)
            {
                file.writeId("PV");
                pv.saveRef(file);
            }
        }
        public override bool load(string prop, plfile_load file)
        {
            switch (prop)
            {
                case "Q":
                    Pin_Q.load(file);
                    return true;
                case "IN":
                    Pin_in.load(file);
                    return true;
                case "RST":
                    Pin_RST.load(file);
                    return true;
                case "IO":
                    // Variables are resolved against the program block's local variables.
                    // Assigning through the property also registers this gate as a reference.
                    this.IO = (IO_counter)Sim.getIO(m.Type_counter, file, Owner.Owner.ProgramBlock.LocalVariables);
                    return true;
                case "PV":
                    this.PV = (IO_int)Sim.getIO(Sim.Type_int, file, Owner.Owner.ProgramBlock.LocalVariables);
                    return true;

            }
            return base.load(prop, file);
        }
        #endregion


        public Main M { get { return m; } }

        #region Store

        public IO_counter IO
        {
            get { return io; }
            set
            {
                // Switching counters unregisters from the old one and registers with the new one,
                // so delete and rename notices reach this gate. The gate's label follows the
                // counter name.
                if (io != value)
                {
                    if (io != null)
                    {
                        io.References.Remove(this);
                        OutputText = "";
                    }
                    io = value;
                    if (io != null)
                    {
                        io.References.Add(this);
                        OutputText = io.Name;
                    }
                    OnPropertyChanged("IO");
                    Owner.OnModified();
                }
            }
        }
        public IO_int PV
        {
            get { return pv; }
            set
            {
                if (pv != value)
                {
                    if (pv != null) pv.References.Remove(this);
                    pv = value;
                    if (pv != null) pv.References.Add(this);
                    OnPropertyChanged("PV");
                    Owner.OnModified();
                }
            }
        }

        /// <summary>
        /// Clearing through the properties also unregisters the gate and marks the rung modified.
        /// </summary>
        public void IO_deleted(IO instance)
        {
            if (instance == io) IO = null;
            if (instance == pv) PV = null;
        }
        public void IO_notify(IO instance, Reference_Reason reason)
        {
            // Only a description change of the counter is handled; the label is refreshed from its
            // name.
            if (instance == io && reason == Reference_Reason.changeDescription)
            {
                OutputText = io.Name;
                Owner.OnModified();
            }
        }
        public pin_bool Pin_in { get { return pin_in; } set { if (pin_in != value) { pin_in = value; OnPropertyChanged("Pin_in"); } } }
        public pin_bool Pin_Q { get { return pin_Q; } set { if (pin_Q != value) { pin_Q = value; OnPropertyChanged("Pin_Q"); } } }
        public pin_bool Pin_RST { get { return pin_RST; } set { if (pin_RST != value) { pin_RST = value; OnPropertyChanged("Pin_RST"); } } }
        #endregion

        #region LD
        public override FrameworkElement LD { get { return ld; } }
        public bool SelectedPinQLD { get { return selectedPinQLD; } set { if (selectedPinQLD != value) { selectedPinQLD = value; OnPropertyChanged("SelectedPinQLD"); } } }
        public bool SelectedPinINLD { get { return selectedPinINLD; } set { if (selectedPinINLD != value) { selectedPinINLD = value; OnPropertyChanged("SelectedPinINLD"); } } }
        public bool SelectedPinRSTLD { get { return selectedPinRSTLD; } set { if (selectedPinRSTLD != value) { selectedPinRSTLD = value; OnPropertyChanged("SelectedPinRSTLD"); } } }
        public override void clearSelection()
        {
            base.clearSelection();
            SelectedPinQLD = SelectedPinINLD = SelectedPinRSTLD = false;
        }
        public bool StatusLDin { get { return statusLDin; } set { if (statusLDin != value) { statusLDin = value; OnPropertyChanged("StatusLDin"); } } }
        public bool StatusLDrst { get { return statusLDrst; } set { if (statusLDrst != value) { statusLDrst = value; OnPropertyChanged("StatusLDrst"); } } }
        public bool StatusLDout { get { return statusLDout; } set { if (statusLDout != value) { statusLDout = value; OnPropertyChanged("StatusLDout"); } } }
        public double StatusTE { get { return statusTE; } set { if (statusTE != value) { statusTE = value; OnPropertyChanged("StatusTE"); } } }
        public override void deleteLD()
        {
            // Only IN and Q are passed to the base helper; RST is not.
            deleteGateConnectLD(Pin_in, Pin_Q);
        }
        /// <summary>
        /// Adds this gate when the drag rectangle hits its drawing. It then continues into each
        /// connected signal except the one it came from, passing the pin so that signal does not
        /// walk back.
        /// </summary>
        public override void setSelectionDragLD(FrameworkElement reference, double x1, double y1, double x2, double y2, pin_base parent)
        {
            if (ld.hitTest(reference, x1, y1, x2, y2))
            {
                Owner.SelectedLD.Add(this);
            }
            if (Pin_in.Signal != null && Pin_in != parent) Pin_in.Signal.setSelectionDragLD(reference, x1, y1, x2, y2, Pin_in);
            if (Pin_RST.Signal != null && Pin_RST != parent) Pin_RST.Signal.setSelectionDragLD(reference, x1, y1, x2, y2, Pin_RST);
            if (Pin_Q.Signal != null && Pin_Q != parent) Pin_Q.Signal.setSelectionDragLD(reference, x1, y1, x2, y2, Pin_Q);
        }
        #endregion

        /// <summary>
        /// parent is the pin this gate was reached through; its signal has already run and is not
        /// simulated again. instData slots are read in getInstData's order: own count data (only
        /// without a counter variable), then the IN, RST and Q signals, each only when connected.
        /// </summary>
        public override void simulate(object instData, pin_base parent)
        {
            int i = 0;
            gate_counter_inst_data data;
            if (io == null) data = (gate_counter_inst_data)((object[])instData)[i++];
            else data = (gate_counter_inst_data)((object[])io.InstData)[0];

            bool in_val = false;
            if (Pin_in.Signal != null)
            {
                if (Pin_in != parent) Pin_in.Signal.simulate(((object[])instData)[i++], Pin_in);
                in_val = ((signal_bool)Pin_in.Signal).V;
            }
            bool rst_val = false;
            if (Pin_RST.Signal != null)
            {
                if (Pin_RST != parent) Pin_RST.Signal.simulate(((object[])instData)[i++], Pin_RST);
                rst_val = ((signal_bool)Pin_RST.Signal).V;
            }
            short pv = (this.pv != null) ? this.pv.Value : (short)0;

            // Counts rising edges only: with last_in false and IN true, cv goes up by one, and
            // holding IN true on later scans adds nothing.
            if (in_val && !data.last_in)
            {
                data.cv++;
            }
            data.last_in = in_val;

            // Reset comes after counting, so a scan with both an edge and RST ends at 0. last_in
            // is still updated, so an IN held through the reset is not counted again when RST
            // drops.
            if (rst_val) data.cv = 0;

            // Negative presets count as 0. Clamping holds cv at pv: with pv 3 and cv 3, another
            // edge gives 4, which is clamped back to 3, and Q stays true.
            if (pv < 0) pv = 0;
            if (data.cv > pv) data.cv = pv;

            // With PV 0, cv is clamped to 0, so Q is always true.
            bool Q_val = data.cv == pv;

            if (io != null) io.setQval(Q_val);
            if (Pin_Q.Signal != null)
            {
                ((signal_bool)Pin_Q.Signal).V = Q_val;
                if (Pin_Q != parent) Pin_Q.Signal.simulate(((object[])instData)[i++], Pin_Q);
            }

            if (Owner.Owner.dispInstance)
            {
                StatusLDin = in_val;
                StatusLDrst = rst_val;
                StatusLDout = Q_val;
                // Display fraction: cv 1 of pv 4 gives 0.25. With pv 0 it is 1 when Q is on,
                // otherwise 0.
                StatusTE = (pv > 0) ? (double)data.cv / (double)pv : Q_val ? 1 : 0;
            }
        }
        /// <summary>
        /// Shows state without changing it: no counting, clamping or reset. Count data comes from
        /// the gate's own slot, the counter variable, or the counter's related IO when one is set.
        /// Q is read from the counter's bit when there is a counter, otherwise from cv &gt;= pv.
        /// </summary>
        public override void monitor(object instData, pin_base parent)
        {
            int i = 0;
            gate_counter_inst_data data;
            if (io == null) data = (gate_counter_inst_data)((object[])instData)[i++];
            else if (io.RelatedIO == null) data = (gate_counter_inst_data)((object[])io.InstData)[0];
            else data = (gate_counter_inst_data)((object[])io.RelatedIO.InstData)[0];

            bool in_val = false;
            if (Pin_in.Signal != null)
            {
                if (Pin_in != parent) Pin_in.Signal.monitor(((object[])instData)[i++], Pin_in);
                in_val = ((signal_bool)Pin_in.Signal).V;
            }
            bool rst_val = false;
            if (Pin_RST.Signal != null)
            {
                if (Pin_RST != parent) Pin_RST.Signal.monitor(((object[])instData)[i++], Pin_RST);
                rst_val = ((signal_bool)Pin_RST.Signal).V;
            }
            short pv = (this.pv != null) ? this.pv.Value : (short)0;
            bool Q_val = (io != null) ? io.Q.Value : (data.cv >= pv);

            if (Pin_Q.Signal != null)
            {
                ((signal_bool)Pin_Q.Signal).V = Q_val;
                if (Pin_Q != parent) Pin_Q.Signal.monitor(((object[])instData)[i++], Pin_Q);
            }
            if (Owner.Owner.dispInstance)
            {
                StatusLDin = in_val;
                StatusLDrst = rst_val;
                StatusLDout = Q_val;
                StatusTE = (pv > 0) ? (double)data.cv / (double)pv : Q_val ? 1 : 0;
            }
        }
        public override void parseRung(pin_base pin, parseRungCallback fIn, parseRungCallback fOut, object data)
        {
            base.parseRung(pin, fIn, fOut, data);
            parseRungOut(Pin_Q, pin, fIn, fOut, data);
            parseRungOut(Pin_in, pin, fIn, fOut, data);
            parseRungOut(Pin_RST, pin, fIn, fOut, data);
        }
        /// <summary>
        /// Sizes the array as two slots, plus one when parent is null and one without a counter
        /// variable. It fills slots in the order simulate reads them: own data, then IN, RST and Q,
        /// skipping the parent pin and unconnected pins. Example: a top gate (parent null) with no
        /// counter and all pins connected gives four slots.
        /// </summary>
        public override object getInstData(pin_base parent)
        {
            int i = 2;
            if (parent == null) i++;
            if (io == null) i++;
            object[] r = new object[i];
            i = 0;
            if (io == null) r[i++] = new gate_counter_inst_data();
            if (Pin_in != parent && Pin_in.Signal != null) r[i++] = Pin_in.Signal.getInstData(Pin_in);
            if (Pin_RST != parent && Pin_RST.Signal != null) r[i++] = Pin_RST.Signal.getInstData(Pin_RST);
            if (Pin_Q != parent && Pin_Q.Signal != null) r[i++] = Pin_Q.Signal.getInstData(Pin_Q);
            return r;
        }
        /// <summary>
        /// Stops every connected signal except the parent's, then blanks the status display.
        /// </summary>
        public override void stopSim(pin_base parent)
        {
            if (Pin_in != parent && Pin_in.Signal != null) Pin_in.Signal.stopSim(Pin_in);
            if (Pin_RST != parent && Pin_RST.Signal != null) Pin_RST.Signal.stopSim(Pin_RST);
            if (Pin_Q != parent && Pin_Q.Signal != null) Pin_Q.Signal.stopSim(Pin_Q);
            StatusLDin = StatusLDrst = StatusLDout = false;
            StatusTE = 0;
        }

        /// <summary>
        /// Builds instruction-list text: the IN source's own IL, OUT with the counter name, the
        /// preset as a K value or D register number, the RST source's IL, RST with the counter
        /// name, and LD of the counter when Q is connected. Missing pieces appear as ??, and a
        /// preset in any other area throws NotImplementedException.
        /// </summary>
        public override string getIL()
        {
            StringBuilder sb = new StringBuilder();
            if (Pin_in.Signal != null && Pin_in.Signal.Src != null) { sb.Append(Pin_in.Signal.Src.Owner.getIL()); sb.Append('\n'); }
            else sb.Append("?? ??\n");
            sb.Append("OUT ");
            sb.Append((io == null) ? "??" : io.Name);
            if (pv == null) sb.Append("\nK ??");
            else if (pv.Area == dataArea.PLC_Integer_K) { sb.Append("\nK "); sb.Append(pv.Value.ToString()); }
            else if (pv.Area == dataArea.PLC_Integer_D) { sb.Append("\nD "); sb.Append(pv.Nr.ToString()); }
            else throw new NotImplementedException();
            if (Pin_RST.Signal != null && Pin_RST.Signal.Src != null) { sb.Append('\n'); sb.Append(Pin_RST.Signal.Src.Owner.getIL()); }
            else sb.Append("\n?? ??");
            sb.Append("\nRST ");
            sb.Append((io == null) ? "??" : io.Name);
            if (Pin_Q.Signal != null)
            {
                sb.Append("\nLD ");
                sb.Append((io == null) ? "??" : io.Name);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Count state for one counter: cv is the current count, which simulate clamps to the preset.
    /// last_in is the IN value from the previous scan, used to detect edges.
    /// </summary>
    public class gate_counter_inst_data
    {
        public short cv = 0;
        public bool last_in = false;
    }
}
