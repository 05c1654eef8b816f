/*
 * Converts Mitsubishi timer and counter gates into rung bytes through a transfer routine. Each
 * gate first transfers the signal on its input pin. It then writes an opcode pair, its device
 * number, a mode-dependent byte, another byte and its preset, and closes that rung. A new rung is
 * then opened, and when Q is wired the same device is written onto it. The counter also emits a
 * separate reset rung between these two when RST is connected.
 */
using plcsim.LDFBD;
using plcsim.Transfer_Mitsubishi;
using plcsim.LDFBD_Mitsubishi_TimerCounter;

namespace plcsim.Transfer_Mitsubishi_TimerCounter
{
    //default type constructors
    public class gate_timer : plcsim.LDFBD_Mitsubishi_TimerCounter.gate_timer
    {
        public gate_timer(rung Owner, gate_type Type, LDFBD_Mitsubishi_TimerCounter.Main M) : base(Owner, Type, M) { }
        public override void transfer(pin_base parent, transferRoutine tr)
        {
            transfer t = (transfer)tr;
            // Uses the gate's own IO when set, otherwise a timer device from Sim; this one S is
            // written both in the timer rung and in the Q rung.
            IO S = IO != null ? IO : Sim.getIO(M.Type_timer, dataArea.PLC_Timer_M);
            Pin_in.Signal.transfer(Pin_in, tr);
            t.writeRung(8);
            t.writeRung(0);
            //transfer the no
            t.transferIO(S);
            t.writeRung((byte)(t.IsAsys ? 0x21 : 0x2E));
            t.writeRung(0x4E);
            t.transferIO(PT);
            // Only the non-Asys format pads the preset with two zero bytes.
            if (!t.IsAsys) { t.writeRung(0); t.writeRung(0); }
            t.endRung();
            // The next rung is opened even when Q is unwired, and this method never ends it.
            t.startRung();
            if (Pin_Q.Signal != null)
            {
                //Q
                t.writeRung(0x00);
                t.writeRung(0x00);
                t.transferIO(S);
            }
        }
    }
    public class gate_counter : plcsim.LDFBD_Mitsubishi_TimerCounter.gate_counter
    {
        public gate_counter(rung Owner, gate_type Type, LDFBD_Mitsubishi_TimerCounter.Main M) : base(Owner, Type, M) { }
        public override void transfer(pin_base parent, transferRoutine tr)
        {
            transfer t = (transfer)tr;
            IO S = IO != null ? IO : Sim.getIO(M.Type_counter, dataArea.PLC_Counter_);
            Pin_in.Signal.transfer(Pin_in, tr);
            t.writeRung(8);
            t.writeRung(0);
            //transfer the no
            t.transferIO(S);
            t.writeRung((byte)(t.IsAsys ? 0x21 : 0x2E));
            t.writeRung(0x4E);
            //transfer the PV
            t.transferIO(PV);
            if (!t.IsAsys) { t.writeRung(0); t.writeRung(0); }
            t.endRung();
            // The reset rung is written only when RST has a signal: first the reset condition,
            // then byte 0x0B and the counter device.
            if (Pin_RST.Signal != null)
            {
                t.startRung();
                Pin_RST.Signal.transfer(Pin_RST, tr);
                t.writeRung(0x0B);
                t.writeRung(0);
                t.transferIO(S);
                t.endRung();
            }
            t.startRung();
            if (Pin_Q.Signal != null)
            {
                //Q
                t.writeRung(0x00);
                t.writeRung(0x00);
                t.transferIO(S);
            }
        }
    }
}
