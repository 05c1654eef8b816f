/*
 * Ladder-diagram editing commands. Each class pairs updateTool, which looks at the editor's
 * selected rung, its selected gates and its selected pin to set Enable, with Click, which edits
 * owner.Prg.Rungs or rewires the selected rung's gates. The coil, contact and EN/ENO commands
 * store the mode their calcMode picks during updateTool, and Click switches on that stored mode.
 * So updateTool has to run after a selection change and before Click. New gates come from the
 * plugin's gate creators by key and are joined by pin connect and disconnect calls, with AND and
 * OR gates added or grown so the new element sits in series or in parallel with the selection. The
 * rung-list commands end with ToolWnd.updateTools, and the wiring commands end with the rung's
 * OnModified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace plcsim.LDFBD
{
    /// <summary>
    /// Removes the selected gates from the selected rung, or the whole rung when no gate is
    /// selected.
    /// </summary>
    public class cmd_delete : command
    {
        public cmd_delete(Editor Owner)
            : base(Owner)
        {
        }

        public override void Click()
        {
            // With no gate selected the whole rung goes. A rung that has a Topgate asks for
            // confirmation first, while an empty rung is removed without asking. SelectedRung is
            // then set to null because the removed rung is no longer in Prg.Rungs.
            if (owner.SelectedRung.SelectedLD.Count == 0)
            {
                if (owner.SelectedRung.Topgate != null && System.Windows.MessageBox.Show(owner.Prg.Plugin.Lng.GetString("DeleteAll"), "", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
                owner.Prg.Rungs.Remove(owner.SelectedRung);
                owner.SelectedRung = null;
            }
            else
            {
                // Each selected gate removes itself through deleteLD. The selection list is only
                // cleared after the loop, because changing a List while foreach enumerates it
                // throws.
                foreach (gate g in owner.SelectedRung.SelectedLD)
                    g.deleteLD();
                owner.SelectedRung.SelectedLD.Clear();
                owner.SelectedRung.OnModified();
            }
            owner.ToolWnd.updateTools();
        }

        /// <summary>
        /// Needs a selected rung with no pin selected, and never applies to the last rung in
        /// Prg.Rungs. With three rungs, only indices 0 and 1 can be deleted.
        /// </summary>
        public override void updateTool()
        {
            Enable = owner.SelectedRung != null && !owner.SelectedRung.SelectedLDpin && owner.Prg.Rungs[owner.Prg.Rungs.Count - 1] != owner.SelectedRung;
        }
    }

    /// <summary>
    /// Inserts a new empty rung directly before the selected one.
    /// </summary>
    public class cmd_insertrung : command
    {
        public cmd_insertrung(Editor Owner)
            : base(Owner)
        {
        }

        public override void Click()
        {
            rung r = new rung(owner.Prg);
            // Inserting at the selected rung's index pushes it and every later rung back by one.
            // With rungs [A, B] and B selected, the list becomes [A, new, B], and the new rung is
            // then made the list selection.
            owner.Prg.Rungs.Insert(owner.Prg.Rungs.IndexOf(owner.SelectedRung), r);
            owner.rungList.SelectedItem = r;
            owner.ToolWnd.updateTools();
        }

        public override void updateTool()
        {
            if (owner.SelectedRung == null)
            {
                Enable = false;
                return;
            }
            // Enabled only if the selected rung or some rung after it has a Topgate. fromSelected
            // turns on only once the loop reaches the selected rung. With [A (has gates), B
            // (empty)], selecting A enables the command and selecting B does not.
            bool fromSelected = false;
            bool topFound = false;
            foreach (rung r in owner.Prg.Rungs)
            {
                if (r == owner.SelectedRung) fromSelected = true;
                if (fromSelected && r.Topgate != null) topFound = true;
            }
            Enable = topFound;
        }
    }

    /// <summary>
    /// Swaps the selected rung with the one above it.
    /// </summary>
    public class cmd_moveup : command
    {
        public cmd_moveup(Editor Owner)
            : base(Owner)
        {
        }

        public override void Click()
        {
            rung r = owner.SelectedRung;
            // The index is read before Remove. With rungs [A, B, C, D] and C at index 2, removing
            // gives [A, B, D], and inserting at 1 gives [A, C, B, D].
            int index = owner.Prg.Rungs.IndexOf(r);
            owner.Prg.Rungs.Remove(r);
            owner.Prg.Rungs.Insert(index - 1, r);
            owner.rungList.SelectedItem = r;
            owner.ToolWnd.updateTools();
        }

        public override void updateTool()
        {
            if (owner.SelectedRung == null)
            {
                Enable = false;
                return;
            }
            // Enabled for indices 1 through Count - 2. So neither the first rung nor the last rung
            // can move up, and the last rung never trades places with the one above it.
            Enable =  owner.Prg.Rungs.IndexOf( owner.SelectedRung) > 0  &&  owner.Prg.Rungs.IndexOf(owner.SelectedRung) < owner.Prg.Rungs.Count - 1;
        }
    }

    /// <summary>
    /// Swaps the selected rung with the one below it.
    /// </summary>
    public class cmd_movedown : command
    {
        public cmd_movedown(Editor Owner)
            : base(Owner)
        {
        }

        public override void Click()
        {
            rung r = owner.SelectedRung;
            // Remove shortens the list by one, so Insert at index + 1 puts the rung one slot
            // later. With [A, B, C, D] and B at index 1, removing gives [A, C, D], and inserting
            // at 2 gives [A, C, B, D].
            int index = owner.Prg.Rungs.IndexOf(r);
            owner.Prg.Rungs.Remove(r);
            owner.Prg.Rungs.Insert(index + 1, r);
            owner.rungList.SelectedItem = r;
            owner.ToolWnd.updateTools();
        }

        public override void updateTool()
        {
            if (owner.SelectedRung == null)
                { Enable = false;
              return;
            }
            // Enabled only below index Count - 2, so a rung never moves into the last slot. With
            // four rungs, indices 0 and 1 qualify and index 2 does not.
            Enable = owner.Prg.Rungs.IndexOf(owner.SelectedRung) < owner.Prg.Rungs.Count - 2;
        }
    }
    
    /// <summary>
    /// Adds a BoolOUT coil to the selected rung, at the place that calcMode picks from the current
    /// selection.
    /// </summary>
    public class cmd_newout : command
    {
        /// <summary>
        /// The mode set by the last updateTool. Click acts on this stored value and does not call
        /// calcMode again.
        /// </summary>
        mode currMode;
        enum mode { invalid, newrung, singlecontact, singlecontact_logic_or, singlecontact_logic_and, singlecontact_logic_or_and, selPin , parallelOut }

        public cmd_newout(Editor Owner) : base(Owner) {}

        /// <summary>
        /// Called on each new coil after it is wired. It selects the coil's pin with the
        /// SelectedPinLD flag and puts the coil's I/O name control into edit mode. Subclasses set
        /// coil flags before calling this base version.
        /// </summary>
        protected virtual void ed(OutGate_bool g)
        {
            owner.SelectedRung.setSelectionLDpin(g, g.Pin, "SelectedPinLD");
            ((outputLD)g.LD).ioNameCtrl.IsEditing = true;
        }
        public override void Click()
        {
            switch (currMode)
            {
                case mode.newrung:
                    // Empty rung: the new coil is the whole rung and becomes its Topgate.
                    ed((OutGate_bool)(owner.SelectedRung.Topgate = owner.Prg.Plugin.GetGateCreator("BoolOUT").create(owner.SelectedRung)));
                    break;
                case mode.singlecontact:
                    {
                        // The selected contact's output pin, which calcMode found free or driving
                        // a coil, is joined to the new coil, and the coil becomes Topgate.
                        contactGate_bool cond = (contactGate_bool)owner.SelectedRung.SelectedLD[0];
                        OutGate_bool o2 = (OutGate_bool)owner.Prg.Plugin.GetGateCreator("BoolOUT").create(owner.SelectedRung);
                        owner.SelectedRung.Topgate = o2;
                        o2.Pin.connect(cond.Pin);
                        ed(o2);
                        break;
                    }
                case mode.singlecontact_logic_and:
                    {
                        contactGate_bool cond = (contactGate_bool)owner.SelectedRung.SelectedLD[0];
                        // calcMode made sure the contact's first destination is the last input of
                        // a logic_and, so the coil is hung on that AND's output.
                        logic_and and = (logic_and)cond.Pin.Signal.Dst[0].Owner;
                        OutGate_bool o2 = (OutGate_bool)owner.Prg.Plugin.GetGateCreator("BoolOUT").create(owner.SelectedRung);
                        owner.SelectedRung.Topgate = o2;
                        o2.Pin.connect(and.Dst);
                        ed(o2);
                        break;
                    }
                case mode.singlecontact_logic_or:
                    {
                        // The selected logic_or's output, which is free or driving a coil, drives
                        // the new coil.
                        logic or = (logic)owner.SelectedRung.SelectedLD[0];
                        OutGate_bool o2 = (OutGate_bool)owner.Prg.Plugin.GetGateCreator("BoolOUT").create(owner.SelectedRung);
                        owner.SelectedRung.Topgate = o2;
                        o2.Pin.connect(or.Dst);
                        ed(o2);
                        break;
                    }
                case mode.singlecontact_logic_or_and:
                    {
                        // The local or holds the gate fed by the selected logic_or's output.
                        // calcMode required it to be a logic_and whose last input is that output,
                        // and the coil is wired to that gate's output.
                        logic or = (logic)((logic)owner.SelectedRung.SelectedLD[0]).Dst.Signal.Dst[0].Owner;
                        OutGate_bool o2 = (OutGate_bool)owner.Prg.Plugin.GetGateCreator("BoolOUT").create(owner.SelectedRung);
                        owner.SelectedRung.Topgate = o2;
                        o2.Pin.connect(or.Dst);
                        ed(o2);
                        break;
                    }
                case mode.selPin:
                    {
                        OutGate_bool o2 = (OutGate_bool)owner.Prg.Plugin.GetGateCreator("BoolOUT").create(owner.SelectedRung);
                        // The selected bool output pin, which calcMode found free or driving a
                        // coil, is connected to the new coil's pin.
                        pin_base p = owner.SelectedRung.TheSelectedPin;
                        // Topgate is cleared before rewiring and set again after it.
                        owner.SelectedRung.Topgate = null;
                        p.connect(o2.Pin);
                        owner.SelectedRung.Topgate = o2;
                        ed(o2);
                        break;
                    }
                case mode.parallelOut:
                    {
                        // Parallel coil: the current Topgate is saved and cleared while the new
                        // coil's pin is joined to the selected coil's pin, then restored. The rung
                        // therefore keeps its original Topgate.
                        gate top = owner.SelectedRung.Topgate;
                        owner.SelectedRung.Topgate = null;
                        OutGate_bool selectedOut = (OutGate_bool)owner.SelectedRung.SelectedLD[0];
                        OutGate_bool o2 = (OutGate_bool)owner.Prg.Plugin.GetGateCreator("BoolOUT").create(owner.SelectedRung);
                        o2.Pin.connect(selectedOut.Pin);
                        owner.SelectedRung.Topgate = top;
                        ed(o2);
                        break;
                    }
            }     
            owner.SelectedRung.OnModified();
        }

        /// <summary>
        /// Picks the coil-insertion mode. Every mode after newrung needs exactly one selected gate
        /// with a pin selection. Checks run in order: coil, contact, logic_or, then any other
        /// selected pin. The contact and logic_or branches return invalid instead of falling
        /// through once they match. Only the first destination (Dst[0]) of each signal is
        /// inspected.
        /// </summary>
        mode calcMode()
        {

            if (owner.SelectedRung == null) return mode.invalid;
            if (owner.SelectedRung.Topgate == null) return mode.newrung;
            if (owner.SelectedRung.SelectedLD.Count == 1 && owner.SelectedRung.SelectedLDpin)
            {
                gate g = owner.SelectedRung.SelectedLD[0];

                OutGate_bool o = g as OutGate_bool;
                if (o != null && o.SelectedPinLD) return mode.parallelOut;

                contactGate_bool c = g as contactGate_bool;
                if (c != null && c.SelectedPinOLD)
                {
                    // A contact whose output is free or already drives a coil can take a coil
                    // directly.
                    if (c.Pin.Signal == null || c.Pin.Signal.Dst[0].Owner is OutGate_bool) return mode.singlecontact; 
                    if (c.Pin.Signal.Dst[0].Owner is logic_and)
                    {
                        logic_and and = (logic_and)c.Pin.Signal.Dst[0].Owner;
                        // Through an AND, the contact must feed the AND's last input, and the
                        // AND's output must be free or drive a coil. For an AND with inputs [a,
                        // c], contact c qualifies and contact a does not.
                        if ((and.Dst.Signal == null || and.Dst.Signal.Dst[0].Owner is OutGate_bool) &&
                            and.Src[and.Src.Count - 1] == c.Pin.Signal.Dst[0])
                            return mode.singlecontact_logic_and; 
                    }
                    return mode.invalid;
                }

                logic_or lor = g as logic_or;
                if (lor != null && lor.SelectedPinOLD)
                {
                    // The same tests as for a contact, applied to the logic_or's output pin.
                    if (lor.Dst.Signal == null || lor.Dst.Signal.Dst[0].Owner is OutGate_bool) return mode.singlecontact_logic_or; 
                    if (lor.Dst.Signal.Dst[0].Owner is logic_and)
                    {
                        logic_and and = (logic_and)lor.Dst.Signal.Dst[0].Owner;
                        if ((and.Dst.Signal == null || and.Dst.Signal.Dst[0].Owner is OutGate_bool) &&
                            and.Src[and.Src.Count - 1] == lor.Dst.Signal.Dst[0])
                            return mode.singlecontact_logic_or_and;
                    }
                    return mode.invalid;
                }

                if (owner.SelectedRung.TheSelectedPin != null)
                {
                    // Any other selected pin qualifies only when it is a bool output that is free
                    // or already drives a coil.
                    if (owner.SelectedRung.TheSelectedPin is pin_bool && owner.SelectedRung.TheSelectedPin.Dir == pin_base.direction.output)
                    {
                        if (owner.SelectedRung.TheSelectedPin.Signal == null || owner.SelectedRung.TheSelectedPin.Signal.Dst[0].Owner is OutGate_bool)
                            return mode.selPin;
                    }
                    return mode.invalid;
                }
            }
            return mode.invalid;
        }

        public override void updateTool()
        {
            // Stores the mode that Click will use. Enable is false exactly when that mode is
            // invalid.
            Enable = (currMode = calcMode()) != mode.invalid;
        }
    }

    /// <summary>
    /// Coil variant that sets SetReset on each new coil before the usual pin selection and name
    /// editing.
    /// </summary>
    public class cmd_newout_set : cmd_newout
    {
        public cmd_newout_set(Editor Owner) : base(Owner) {}
        protected override void ed(OutGate_bool g)
        {
            g.SetReset = true;
            base.ed(g); 
        }
    }

    /// <summary>
    /// Coil variant that sets both SetReset and Inverted on each new coil.
    /// </summary>
    public class cmd_newout_reset : cmd_newout
    {
        public cmd_newout_reset(Editor Owner) : base(Owner){}
        protected override void ed(OutGate_bool g)
        {
            g.SetReset = true;
            g.Inverted = true;
            base.ed(g); 
        }
    }

    /// <summary>
    /// Adds a contact, made by the subclass's create, in series or in parallel with the selection.
    /// It grows existing AND and OR gates or inserts new ones.
    /// </summary>
    public abstract class cmd_newcontact_base : command
    {
        /// <summary>
        /// The downstream logic gate that calcMode picks for orMulti. selectedLogic and
        /// selectedLogicComplete reset it to null on each call, so code that needs it must read it
        /// before calling them, as the orMulti branch of Click does.
        /// </summary>
        logic target;
        mode currMode;
        enum mode { invalid, newrung, newcond, andV, andH, andout,  orOne, orMulti, selPin }

        /// <summary>
        /// Makes the new contact gate. Click casts the result to contactGate_bool in every mode
        /// except newrung, so implementations must return such a gate.
        /// </summary>
        protected abstract gate create(rung r);

        public cmd_newcontact_base(Editor Owner) : base(Owner) {}

        /// <summary>
        /// Hook run on each new contact after wiring; it does nothing here.
        /// </summary>
        protected virtual void ed(gate g)
        {
        }
        public override void Click()
        {
            switch (currMode)
            {
                case mode.newrung:
                    // Empty rung: the contact alone becomes Topgate.
                    ed(owner.SelectedRung.Topgate = create(owner.SelectedRung));
                    break;

                case mode.newcond:
                    {
                        // A selected coil pin with no source: the new contact's output is wired
                        // straight into it.
                        OutGate_bool o1 = (OutGate_bool)owner.SelectedRung.SelectedLD[0];
                        gate c = create(owner.SelectedRung);
                        
                        ((contactGate_bool)c).Pin.connect(o1.Pin);
                        ed(c);
                    }
                    break;

                case mode.andV:
                case mode.andH:
                    {
                        // p is the output pin of the selected contact or logic_or. calcMode picks
                        // andV and andH only for those two gate types.
                        pin_bool p = (owner.SelectedRung.SelectedLD[0] is contactGate_bool) ? ((contactGate_bool)owner.SelectedRung.SelectedLD[0]).Pin :
                                        (owner.SelectedRung.SelectedLD[0] is logic_or) ? ((logic_or)owner.SelectedRung.SelectedLD[0]).Dst : null;
                        if (p == null) throw new InvalidOperationException();
                        // p2 is the first pin that p drives. When p2 belongs to a logic_and, the
                        // contact is added to that AND instead of a new AND being made.
                        pin_base p2 = p.Signal == null ? null : p.Signal.Dst[0];
                        logic_and and = p2 == null ? null : p2.Owner as logic_and;
                        gate c = create(owner.SelectedRung);
                        if (and != null)
                        {
                            // andV puts the new input just before p2's slot and andH just after
                            // it. With AND inputs [a, b, c] and p feeding b, andV gives [a, new,
                            // b, c] and andH gives [a, b, new, c]. When b is last, Add uses the
                            // same slot that Insert(inx + 1) would.
                            pin_bool xx = new pin_bool(and, pin_base.direction.input);
                            int inx = and.Src.IndexOf((pin_bool)p2);
                            switch (currMode)
                            {
                                case mode.andV: and.Src.Insert(inx, xx); break;
                                case mode.andH: 
                                    if (and.Src.Count == inx + 1) and.Src.Add(xx); else and.Src.Insert(inx + 1, xx); 
                                    break;
                            }
                            xx.connect(((contactGate_bool)c).Pin);
                        }
                        else
                        {
                            // Otherwise p is detached and a two-input AND takes its place,
                            // becoming Topgate if p drove nothing. andV wires the contact to
                            // Src[0] and p to Src[1]; andH uses the reverse order.
                            p.disconnect();
                            and = (logic_and)owner.Prg.Plugin.GetGateCreator("AND").create(owner.SelectedRung);  
                            if (p2 == null) owner.SelectedRung.Topgate = and; else p2.connect(and.Dst);
                            switch (currMode)
                            {
                                case mode.andV: and.Src[0].connect(((contactGate_bool)c).Pin); and.Src[1].connect(p); break;
                                case mode.andH: and.Src[0].connect(p);                   and.Src[1].connect(((contactGate_bool)c).Pin); break;
                            }
                        }
                        ed(c);
                    }
                    break;

                case mode.andout:
                    {
                        //must be a single selected OUT (coil)
                        pin_bool outd = ((OutGate_bool)owner.SelectedRung.SelectedLD[0]).Pin;
                        // ins2 is the pin that drives the coil. calcMode picks andout only when
                        // the coil's signal has a source.
                        pin_base ins2 = outd.Signal.Src;
                        logic_and and = ins2.Owner as logic_and;

                        gate c = create(owner.SelectedRung);

                        // If an AND already drives the coil, the contact becomes one more input at
                        // the end. Otherwise a new AND goes between the old source, on Src[0], and
                        // the coil, with the contact on Src[1].
                        if (and != null)
                        {
                            pin_bool xx = new pin_bool(and, pin_base.direction.input);
                            and.Src.Add(xx);
                            xx.connect(((contactGate_bool)c).Pin);
                        }
                        else
                        {
                            ins2.disconnect();
                            and = (logic_and)owner.Prg.Plugin.GetGateCreator("AND").create(owner.SelectedRung);  
                            and.Dst.connect(outd);
                            and.Src[0].connect(ins2);
                            and.Src[1].connect(((contactGate_bool)c).Pin);
                        }
                        ed(c);
                    }
                    break;

                case mode.orOne:
                    {
                        // A single contact selected without a pin. If it feeds a logic_or input,
                        // the new contact gets an input right after that one. Otherwise an OR is
                        // inserted between the contact and its old destination, or becomes Topgate
                        // when there was none, with the old contact on Src[0] and the new one on
                        // Src[1].
                        contactGate_bool cond = (contactGate_bool)owner.SelectedRung.SelectedLD[0];
                        pin_base p2 = cond.Pin.Signal == null ? null : cond.Pin.Signal.Dst[0];
                        logic_or or1 = p2 == null ? null : p2.Owner as logic_or;
                        gate c = create(owner.SelectedRung);
                        if (or1 != null)
                        {
                            pin_bool xx = new pin_bool(or1, pin_base.direction.input);
                            int inx = or1.Src.IndexOf((pin_bool)p2);
                            or1.Src.Insert(inx + 1, xx);
                            xx.connect(((contactGate_bool)c).Pin);
                        }
                        else
                        {
                            cond.Pin.disconnect();
                            or1 = (logic_or)owner.Prg.Plugin.GetGateCreator("OR").create(owner.SelectedRung);
                            if (p2 == null) owner.SelectedRung.Topgate = or1; else or1.Dst.connect(p2);
                            or1.Src[0].connect(cond.Pin);
                            or1.Src[1].connect(((contactGate_bool)c).Pin);
                        }
                        ed(c);
                    }
                    break;

                case mode.orMulti:
                    {
                        // target is the logic gate that calcMode found to hold the whole selection
                        // as one run of inputs.
                        gate c = create(owner.SelectedRung);
                        if (target is logic_or)
                        {
                            logic_or or1 = target as logic_or;
                            // Scans backwards from the last input to the last one whose source is
                            // made entirely of selected contacts, then adds the new input right
                            // after it. calcMode guaranteed at least one such input. With inputs
                            // [s1, s2, y] and s1 and s2 selected, i stops at 1 and the result is
                            // [s1, s2, new, y].
                            int i = or1.Src.Count - 1;
                            while (or1.Src[i].Signal == null || selectedLogicComplete(or1.Src[i].Signal.Src.Owner) == 0) i--;
                            pin_bool x = new pin_bool(or1, pin_base.direction.input);
                            x.connect(((contactGate_bool)c).Pin);
                            or1.Src.Insert(i + 1, x);
                        }
                        else if (target is logic_and)
                        {
                            logic_and and = (logic_and)target;
                            // The whole AND is made of selected contacts, so the new contact goes
                            // in parallel with the entire AND. It becomes an extra input right
                            // after the AND's slot in a following logic_or, or a new OR takes the
                            // AND's place downstream (or becomes Topgate). In the new OR, the AND
                            // is on Src[0] and the contact on Src[1].
                            if (selectedLogicComplete(target) > 0)
                            {
                                pin_bool next = and.Dst.Signal == null ? null : (pin_bool)and.Dst.Signal.Dst[0];
                                logic_or or1 = next == null ? null : next.Owner as logic_or;

                                if (or1 != null)
                                {
                                    pin_bool xx = new pin_bool(or1, pin_base.direction.input);
                                    xx.connect(((contactGate_bool)c).Pin);
                                    int inx = or1.Src.IndexOf(next);
                                    or1.Src.Insert(inx + 1, xx);
                                }
                                else
                                {
                                    or1 = (logic_or)owner.Prg.Plugin.GetGateCreator("OR").create(owner.SelectedRung);
                                    if (next != null)
                                    {
                                        and.Dst.disconnect();
                                        next.connect(or1.Dst);
                                    }
                                    else owner.SelectedRung.Topgate = or1;

                                    or1.Src[0].connect(and.Dst);
                                    or1.Src[1].connect(((contactGate_bool)c).Pin);
                                }
                            }

                            else
                            {
                                // Only a run of the AND's inputs is selected. Those inputs move
                                // into a new AND (and1), and a new OR puts and1 in parallel with
                                // the new contact. The OR's output then takes the first selected
                                // input's slot in the original AND.
                                logic_and and1 = (logic_and)owner.Prg.Plugin.GetGateCreator("AND").create(owner.SelectedRung);

                                logic_or or1 = (logic_or)owner.Prg.Plugin.GetGateCreator("OR").create(owner.SelectedRung);
                                or1.Src[0].connect(and1.Dst);
                                or1.Src[1].connect(((contactGate_bool)c).Pin);


                                // Drops the inputs the creator gave and1, so it ends up with
                                // exactly one input per moved source.
                                and1.Src.Clear();
                                int i = 0;
                                while (and.Src[i].Signal == null || selectedLogicComplete(and.Src[i].Signal.Src.Owner) == 0) i++;
                                and1.Src.Add(new pin_bool(and1, pin_base.direction.input));

                                pin_bool x = (pin_bool)and.Src[i].Signal.Src;
                                x.disconnect();
                                and1.Src[0].connect(x);
                                and.Src[i].connect(or1.Dst);
                                i++;

                                // Each further consecutive, entirely selected input moves its
                                // source onto a new and1 input and is then removed from the AND. i
                                // stays put while the list shrinks. Inputs [x, s1, s2, y] with s1
                                // and s2 selected become [x, or, y], where or combines and1(s1,
                                // s2) with the new contact.
                                while( i < and.Src.Count && and.Src[i].Signal != null && selectedLogicComplete(and.Src[i].Signal.Src.Owner) > 0)
                                {
                                    pin_bool zz = (pin_bool)and.Src[i].Signal.Src;
                                    pin_bool z = new pin_bool(and1, pin_base.direction.input);
                                    and1.Src.Add(z);
                                    zz.disconnect();
                                    zz.connect(z);
                                    and.Src.RemoveAt(i);
                                } 
                            }
                        }
                        else throw new InvalidOperationException();
                        ed(c);
                    }
                    break;

                case mode.selPin:
                    {
                        gate c = create(owner.SelectedRung);
                        switch (owner.SelectedRung.TheSelectedPin.Dir)
                        {
                            case pin_base.direction.input:
                                {
                                    // Selected input pin. If it is free, it takes the contact
                                    // directly. If a logic_and feeds it, the contact joins that
                                    // AND as its last input. Otherwise a new AND goes in front of
                                    // the pin, with the old source on Src[0] and the contact on
                                    // Src[1].
                                    pin_bool p = (pin_bool)owner.SelectedRung.TheSelectedPin;

                                    if (p.Signal == null) p.connect(((contactGate_bool)c).Pin);
                                    else if (p.Signal.Src.Owner is logic_and)
                                    {
                                        logic_and and = (logic_and)p.Signal.Src.Owner;
                                        pin_bool x = new pin_bool(and, pin_base.direction.input);
                                        and.Src.Add(x);
                                        x.connect(((contactGate_bool)c).Pin);
                                    }
                                    else
                                    {
                                        logic_and and = (logic_and)owner.Prg.Plugin.GetGateCreator("AND").create(owner.SelectedRung);

                                        pin_base z = p.Signal.Src;
                                        z.disconnect();
                                        and.Src[0].connect(z);
                                        and.Src[1].connect(((contactGate_bool)c).Pin);

                                        p.connect(and.Dst);
                                    }
                                }
                                break;

                            case pin_base.direction.output:
                                {
                                    // Selected output pin. Unless its first destination is already
                                    // a logic_and input, a new AND takes over the pin's
                                    // destination (or becomes Topgate when there is none). That
                                    // AND combines the pin on Src[0] with the contact on Src[1].
                                    pin_bool p = (pin_bool)owner.SelectedRung.TheSelectedPin;

                                    if (p.Signal == null || !(p.Signal.Dst[0].Owner is logic_and))
                                    {
                                        logic_and and = (logic_and)owner.Prg.Plugin.GetGateCreator("AND").create(owner.SelectedRung);
                                        if (p.Signal != null)
                                        {
                                            pin_base dst = p.Signal.Dst[0];
                                            p.disconnect();
                                            and.Dst.connect(dst);
                                        }
                                        else owner.SelectedRung.Topgate = and; 

                                        and.Src[0].connect(p);
                                        and.Src[1].connect(((contactGate_bool)c).Pin);
                                    }

                                    else
                                    {
                                        logic_and and = (logic_and)p.Signal.Dst[0].Owner;
                                        pin_bool x = new pin_bool(and, pin_base.direction.input);
                                        // The new contact goes right after the input that the
                                        // selected output feeds.
                                        and.Src.Insert(and.Src.IndexOf((pin_bool)p.Signal.Dst[0]) + 1, x);
                                        x.connect(((contactGate_bool)c).Pin);
                                    }
                                }
                                break;
                        }
                        ed(c);
                    }
                    break;
            }
            owner.SelectedRung.OnModified();
        }

        /// <summary>
        /// Counts the selected contacts under top, accepting a logic gate only when its entirely
        /// selected inputs form one unbroken run. A selected contact counts 1. An entirely selected
        /// input that comes after a run has ended makes the result 0. Inputs [sel, unsel, sel] give
        /// 0, and [unsel, sel, sel, unsel] give 2. Any other gate gives 0.
        /// </summary>
        int selectedLogic(gate top)
        {
            target = null;

             if(top is contactGate_bool && top.SelectedGateLD) return 1;

            logic lg = top as logic;
            if (lg != null)
            {
                int sum = 0;
                bool start = false;
                bool stop = false; 
                foreach(pin_bool p in lg.Src)
                {
                    int x = p.Signal == null ? 0 : selectedLogicComplete(p.Signal.Src.Owner);
                    if (x > 0)
                    {
                        if (stop) return 0;
                        else 
                        {
                            start = true;
                            sum += x;
                        }
                    }
                    else { stop = start; }
                }
                return sum;
            }


            return 0; 
        }

        /// <summary>
        /// Counts the selected contacts under top only when all of it is selected. Every input of
        /// each logic gate must be connected and itself entirely selected, or the result is 0.
        /// OR(s1, AND(s2, s3)) with all three selected gives 3, and leaving s3 unselected gives 0.
        /// </summary>
        int selectedLogicComplete(gate top)
        {
            target = null;

            if (top is contactGate_bool && top.SelectedGateLD) return 1;

            logic lg = top as logic;
            if (lg != null)
            {
                int sum = 0;
                foreach (pin_bool p in lg.Src)
                {
                    if (p.Signal == null) return 0;
                    int sub = selectedLogicComplete(p.Signal.Src.Owner);
                    if (sub == 0) return 0;
                    sum += sub;
                }
                return sum;
            }
            return 0;
        }


        /// <summary>
        /// Picks the contact-insertion mode. With one selected gate and a pin selection, the gate
        /// type and the selected pin decide. One selected contact with no pin gives orOne. With
        /// several selected gates, all must be contacts, and a walk downstream from the first one
        /// finds the nearest logic gate that holds the whole selection.
        /// </summary>
        mode calcMode()
        {
            if (owner.SelectedRung == null) return mode.invalid;
            if (owner.SelectedRung.Topgate == null) return mode.newrung;

            if (owner.SelectedRung.SelectedLD.Count == 1)
            {
                gate g = owner.SelectedRung.SelectedLD[0];
                if (owner.SelectedRung.SelectedLDpin)
                {
                    OutGate_bool o = g as OutGate_bool; if (o != null)
                    {
                        // A coil with no source takes the contact directly. A coil that already
                        // has a source gets the contact through an AND.
                        if (o.Pin.Signal == null || o.Pin.Signal.Src == null) return mode.newcond;
                        return mode.andout;
                    }

                    contactGate_bool c = g as contactGate_bool;
                    if (c != null) {
                        // An input-side pin selection maps to andV and an output-side one to andH.
                        if (c.SelectedPinILD) return mode.andV;
                        if (c.SelectedPinOLD) return mode.andH;
                    }

                    logic_or o1 = g as logic_or;
                    if (o1 != null)
                    {
                        if (o1.SelectedPinILD) return mode.andV;
                        if (o1.SelectedPinOLD) return mode.andH;
                    }

                    if (owner.SelectedRung.TheSelectedPin != null)
                    {
                        if (owner.SelectedRung.TheSelectedPin is pin_bool) return mode.selPin;
                        return mode.invalid;
                    }
                }
                else
                {
                    contactGate_bool c = g as contactGate_bool;
                    if (c != null) return mode.orOne;
                }
            }

            else if (owner.SelectedRung.SelectedLD.Count > 1)
            {
                foreach (gate g in owner.SelectedRung.SelectedLD)
                    if (!(g is contactGate_bool)) return mode.invalid;
                contactGate_bool o = (contactGate_bool)owner.SelectedRung.SelectedLD[0];
                if (o.Pin.Signal == null) return mode.invalid;
                logic l = o.Pin.Signal.Dst[0].Owner as logic;
                if (l == null) return mode.invalid;
                // Follows first destinations from gate to gate. With s1 and s2 selected as the
                // first two inputs of an AND, that AND already counts 2 and becomes target;
                // otherwise the walk moves on to the gate its output feeds. A free output or a
                // non-logic gate ends the search with invalid.
                while (selectedLogic(l) < owner.SelectedRung.SelectedLD.Count)
                {
                    if (l.Dst.Signal == null) return mode.invalid;
                    l = l.Dst.Signal.Dst[0].Owner as logic;
                    if (l == null) return mode.invalid;
                }
                target = l;
                return mode.orMulti;
            }
            return mode.invalid;
        }
        public override void updateTool()
        {
            // Stores the mode that Click will use.
            Enable = (currMode = calcMode()) != mode.invalid;
        }
    }

    /// <summary>
    /// Contact command that creates BoolIN gates and, after wiring, leaves a pin selected.
    /// </summary>
    public class cmd_newcontact : cmd_newcontact_base
    {

        public cmd_newcontact(Editor Owner) : base(Owner) {}

        protected override gate create(rung r)
        {
            return owner.Prg.Plugin.GetGateCreator("BoolIN").create(r);
        }

        protected override void ed(gate G)
        {
            // Picks the pin to select after insertion. It is the contact's own output when that
            // output feeds no logic gate. It is a logic_and's output when the contact feeds that
            // AND's last input and the AND's output feeds no further logic gate. Otherwise no pin
            // is selected. For example, after a contact is appended to an AND that drives a coil,
            // the AND's output is selected.
            InGate_bool g = (InGate_bool)G;
            pin_bool p = g.Pin;
            if (p != null && p.Signal != null)
            {
                logic l = p.Signal.Dst[0].Owner as logic;
                if (l != null)
                {
                    if (l.Src[l.Src.Count - 1] != p.Signal.Dst[0] || !(l is logic_and)) p = null;
                    else
                    {
                        p = l.Dst;
                        if (p.Signal != null && p.Signal.Dst[0].Owner is logic) p = null;
                    }
                }
            }
            owner.SelectedRung.setSelectionLDpin(g, p, "SelectedPinOLD");
            ((inputLD)g.LD).ioNameCtrl.IsEditing = true;
        }
    }

    /// <summary>
    /// Same as cmd_newcontact, but each created contact has Inverted set.
    /// </summary>
    public class cmd_newcontact_inverted : cmd_newcontact
    {

        public cmd_newcontact_inverted(Editor Owner) : base(Owner) {}

        protected override gate create(rung r)
        {
            InGate_bool g = (InGate_bool)owner.Prg.Plugin.GetGateCreator("BoolIN").create(r);
            g.Inverted = true;
            return g;
        }
    }

    /// <summary>
    /// Inserts a gate with EN and ENO pins, made by the subclass's create. The gate becomes a new
    /// rung's Topgate or is placed in line with the selected bool pin, and its ENO pin is then
    /// selected.
    /// </summary>
    public abstract class cmd_en_eno_base : command
    {
        mode curr_m;
        enum mode { invalid, top, selpin }

        protected abstract gate_en_eno_base create(rung r);

        public cmd_en_eno_base(Editor Owner) : base(Owner) { }

        public override void Click()
        {
            gate_en_eno_base g = create(owner.SelectedRung);

            switch (curr_m)
            {
                case mode.top:
                    owner.SelectedRung.Topgate = g;
                    break;


                case mode.selpin:
                    pin_bool p =(pin_bool)owner.SelectedRung.TheSelectedPin;
                    switch (p.Dir)
                    {
                        case pin_base.direction.input:
                            {
                                // Selected input pin: its current source, if any, is moved onto
                                // EN, and ENO then drives the pin, so the gate sits between them.
                                if (p.Signal != null)
                                {
                                    pin_base p2 = p.Signal.Src;
                                    if (p2 != null)
                                    {
                                        p2.disconnect();
                                        g.Pin_EN.connect(p2);
                                    }
                                }
                                g.Pin_ENO.connect(p);
                                break;
                            }

                        case pin_base.direction.output:
                            {
                                // Selected output pin: its first destination moves onto ENO, or
                                // the gate becomes Topgate when the pin drove nothing. The pin
                                // then drives EN.
                                if (p.Signal != null)
                                {
                                    pin_base p2 = p.Signal.Dst[0];
                                    p.disconnect();
                                    g.Pin_ENO.connect(p2);
                                }
                                else
                                    owner.SelectedRung.Topgate = g;
                                g.Pin_EN.connect(p);
                                break;
                            }
                    }
                    break;
            }

            // The ENO pin is selected with the SelectedPinENOLD flag.
            owner.SelectedRung.setSelectionLDpin(g, g.Pin_ENO, "SelectedPinENOLD");
            owner.SelectedRung.OnModified();
        }

        mode calcMode()
        {
            // An empty rung gives top. Otherwise a selected bool pin with input or output
            // direction gives selpin, and anything else is invalid.
            if (owner.SelectedRung == null) return mode.invalid;
            if (owner.SelectedRung.Topgate == null) return mode.top;
            if (owner.SelectedRung.TheSelectedPin != null)
            {
                pin_bool p = owner.SelectedRung.TheSelectedPin as pin_bool; if (p != null)
                {
                    if (p.Dir == pin_base.direction.input || p.Dir == pin_base.direction.output ) return mode.selpin;
                }
            }
            return mode.invalid;
        }

        public override void updateTool()
        {
            Enable = (curr_m = calcMode()) != mode.invalid;
        }
    }
}
