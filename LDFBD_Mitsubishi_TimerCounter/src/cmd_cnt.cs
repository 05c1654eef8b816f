/*
 * Editor command that inserts a counter gate into the selected rung. updateTool works out where
 * the gate can go, stores that in curr_m and enables the command. Click then builds a gate through
 * the plugin's Counter_M creator and wires it by the stored mode, so Click relies on updateTool
 * having run for the current selection.
 */
using DrasaRia.PLFile;
using plcsim;

namespace plcsim.LDFBD_Mitsubishi_TimerCounter
{
    public class cmd_cnt : LDFBD.command
    {
        private enum mode { invalid, top, selpin }

        private Main m;

        public cmd_cnt(LDFBD.Editor Owner, Main M)
            : base(Owner)
        {
            this.m = M;
        }
        public Main M { get { return m; } }
        private mode curr_m;

        public override void Click()
        {
            gate_counter g = (gate_counter)m.LF.The_plugin.GetGateCreator("Counter_M").create(owner.SelectedRung);
            switch (curr_m)
            {
                // An empty rung takes the gate as its top gate.
                case mode.top:
                    owner.SelectedRung.Topgate = g;
                    break;
                case mode.selpin:
                    LDFBD.pin_bool pin_bool = (LDFBD.pin_bool)owner.SelectedRung.TheSelectedPin;
                    switch (pin_bool.Dir)
                    {
                        // On a selected input pin the gate is spliced in before it: whatever fed
                        // the pin now feeds IN, and Q drives the pin.
                        case LDFBD.pin_base.direction.input:
                            if (pin_bool.Signal != null)
                            {
                                LDFBD.pin_base src_pin = pin_bool.Signal.Src;
                                if (src_pin != null)
                                {
                                    src_pin.disconnect();
                                    g.Pin_in.connect(src_pin);
                                }
                            }
                            g.Pin_Q.connect(pin_bool);
                            break;
                        // On a selected output pin the gate goes after it: the pin's first
                        // destination moves to Q and the pin drives IN. With no signal on the pin,
                        // the gate also becomes the top gate.
                        case LDFBD.pin_base.direction.output:
                            if (pin_bool.Signal != null)
                            {
                                LDFBD.pin_base dst_pin = pin_bool.Signal.Dst[0];
                                pin_bool.disconnect();
                                g.Pin_Q.connect(dst_pin);
                            }
                            else
                            {
                                owner.SelectedRung.Topgate = g;
                            }
                            g.Pin_in.connect(pin_bool);
                            break;
                    }
                    break;
            }
            // The new gate's Q pin becomes the selection, then the rung is marked modified.
            owner.SelectedRung.setSelectionLDpin(g, g.Pin_Q, "SelectedPinQLD", null);
            owner.SelectedRung.OnModified();
        }

        private mode calcMode()
        {
            // Order matters: a missing rung disables the command, and an empty rung wins over any
            // pin selection. Only bool pins with input or output direction allow splicing.
            if (owner.SelectedRung == null) return mode.invalid;
            if (owner.SelectedRung.Topgate == null) return mode.top;
            if (owner.SelectedRung.TheSelectedPin != null)
            {
                LDFBD.pin_bool pin_bool = owner.SelectedRung.TheSelectedPin as LDFBD.pin_bool;
                if (pin_bool != null)
                {
                    if (pin_bool.Dir == LDFBD.pin_base.direction.input || pin_bool.Dir == LDFBD.pin_base.direction.output)
                    {
                        return mode.selpin;
                    }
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
