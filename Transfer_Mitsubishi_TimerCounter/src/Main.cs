/*
 * Adds timer and counter support to a Mitsubishi transfer. The constructor finds two required
 * plugins, registers this object as an IO transfer routine and adds timer and counter gate
 * creators. During transfer, IOtransfer writes an area letter and a 16-bit number for each timer
 * or counter IO and records its owner by number. InitIOmonitor turns those records into read
 * lists, and IOmonitor copies contact states and current values into the IO objects.
 * InitIOtransfer must run before IOtransfer, and InitIOmonitor must run before IOmonitor.
 */
using System;
using System.Collections.Generic;
using plcsim.Transfer_Mitsubishi;
using plcsim.LDFBD_Mitsubishi_TimerCounter;
using plcsim.LDFBD;
using DrasaRia.PLFile;

namespace plcsim.Transfer_Mitsubishi_TimerCounter
{
    public class Main : PLCsimPlugin, IOtransferRoutine
    {
        Transfer_Mitsubishi.Main txmm;
        LDFBD_Mitsubishi_TimerCounter.Main lfmtcm;

        /// <summary>
        /// Throws if either required plugin is not loaded, so gate creators are only registered
        /// when both are present.
        /// </summary>
        public Main(PLCsim Sim, plfile_load init) : base(Sim)
        {
            // Check for base plugin
            foreach (PLCsimPlugin p in Sim.Plugins)
            {
                // The as-cast assigns the field and stops at the first match, leaving txmm null
                // when no plugin matches.
                if ((txmm = p as Transfer_Mitsubishi.Main) != null)
                    break;
            }
            if (txmm == null)
                throw new Exception("Plugin Transfer_Mitsubishi_TimerCounter depends on plugin Transfer_Mitsubishi");

            foreach (PLCsimPlugin p in Sim.Plugins)
            {
                if ((lfmtcm = p as LDFBD_Mitsubishi_TimerCounter.Main) != null)
                    break;
            }
            if (lfmtcm == null)
                throw new Exception("Plugin Transfer_Mitsubishi_TimerCounter depends on plugin LDFBD_Mitsubishi_TimerCounter");

            ((transfer)Sim.Current_transferRoutine).IOtransferRoutines.Add(this);
            // Gates created from here on are this namespace's timer and counter types, which pass
            // the base type's m on.
            txmm.LF.The_plugin.AddGateCreator(new gate_timer_type(this));
            txmm.LF.The_plugin.AddGateCreator(new gate_counter_type(this));
        }

        // Property
        public Transfer_Mitsubishi.Main TXMM { get { return txmm; } }
        public LDFBD_Mitsubishi_TimerCounter.Main LFMTCM { get { return lfmtcm; } }

        // IOtransferRoutine implementation

        SortedDictionary<uint, IO_timer> mon_T;
        /// <summary>
        /// Together with mon_T, holds each referenced timer or counter once, keyed by element
        /// number. Both are null outside the span from InitIOtransfer to InitIOmonitor.
        /// </summary>
        SortedDictionary<uint, IO_counter> mon_C;

        /// <summary>
        /// The c lists are read as one byte per element (contact state) and the v lists as two
        /// bytes per element (current value).
        /// </summary>
        List<ioInfo<IO_timer>> monitor_Tc;
        List<ioInfo<IO_timer>> monitor_Tv;
        List<ioInfo<IO_counter>> monitor_Cc;
        List<ioInfo<IO_counter>> monitor_Cv;

        public bool IOtransfer(IO io, transfer tr)
        {
            switch (io.Area)
            {
                case dataArea.PLC_Timer_M:
                    // Accepts the timer itself or a bool whose parent is the timer. Anything else
                    // returns false and writes nothing.
                    if (!((io is IO_timer) || (io is IO_bool)))
                        return false;
                    tr.writeRung((byte)'T');
                    if (!mon_T.ContainsKey(io.Nr))
                        mon_T.Add(io.Nr, io is IO_timer ? (IO_timer)io : (IO_timer)io.parent);
                    break;
                case dataArea.PLC_Counter_:
                    if (!((io is IO_counter) || (io is IO_bool)))
                        return false;
                    tr.writeRung((byte)'C');
                    if (!mon_C.ContainsKey(io.Nr))
                        mon_C.Add(io.Nr, io is IO_counter ? (IO_counter)io : (IO_counter)io.parent);
                    break;
            }
            // The number is written low byte first, and only its low 16 bits are kept; e.g. Nr 300
            // (0x12C) writes 0x2C, then 0x01.
            tr.writeRung((byte)(io.Nr & 0xff));
            tr.writeRung((byte)((io.Nr >> 8) & 0xff));
            return true;
        }
        public void InitIOtransfer(transfer tr)
        {
            mon_T = new SortedDictionary<uint, IO_timer>();
            mon_C = new SortedDictionary<uint, IO_counter>();
        }
        public void InitIOmonitor(transfer tr)
        {
            monitor_Tc = ioInfo<IO_timer>.makeList(mon_T, (short)'T', comwrapper.MI_CONT, 1, 0x800, 2 * 21);
            monitor_Tv = ioInfo<IO_timer>.makeList(mon_T, (short)'T', comwrapper.MI_REG, 2, 0x80, 3 * 2);
            // The dictionaries are dropped after the lists are built, so InitIOtransfer must run
            // again before the next transfer.
            mon_T = null;
            monitor_Cc = ioInfo<IO_counter>.makeList(mon_C, (short)'C', comwrapper.MI_CONT, 1, 0x800, 2 * 21);
            monitor_Cv = ioInfo<IO_counter>.makeList(mon_C, (short)'C', comwrapper.MI_REG, 2, 0x80, 1 * 6);
            mon_C = null;
        }
        public void IOmonitor(transfer tr)
        {
            foreach (ioInfo<IO_timer> m in monitor_Tc)
            {
                // A failed read aborts the whole pass, and IO already updated in this pass keep
                // their new values.
                if (m.ReadIo(tr) == comwrapper.MI_FAIL)
                    throw new MonitorCommunicationFailedException();
                // The index is relative to the block start m.Value; a block starting at 100 reads
                // T105 from Data[5], and any nonzero byte means on.
                foreach (IO_timer io in m.ios)
                    io.Q.Value = m.Data[io.Nr - m.Value] != 0;
            }
            foreach (ioInfo<IO_timer> m in monitor_Tv)
            {
                if (m.ReadIo(tr) == comwrapper.MI_FAIL)
                    throw new MonitorCommunicationFailedException();
                foreach (IO_timer io in m.ios)
                {
                    // Skipped when no instance data exists. The two bytes form a little-endian
                    // word scaled by 0.1; bytes 0x2C, 0x01 give 300, which becomes 30.0.
                    if (io.InstData != null)
                        ((gate_timer_inst_data)((object[])io.InstData)[0]).time = (m.Data[(io.Nr - m.Value) * 2 + 1] << 8 | m.Data[(io.Nr - m.Value) * 2]) * 0.1;
                }
            }
            foreach (ioInfo<IO_counter> m in monitor_Cc)
            {
                if (m.ReadIo(tr) == comwrapper.MI_FAIL)
                    throw new MonitorCommunicationFailedException();
                foreach (IO_counter io in m.ios)
                    io.Q.Value = m.Data[io.Nr - m.Value] != 0;
            }
            foreach (ioInfo<IO_counter> m in monitor_Cv)
            {
                if (m.ReadIo(tr) == comwrapper.MI_FAIL)
                    throw new MonitorCommunicationFailedException();
                foreach (IO_counter io in m.ios)
                {
                    // The cast to short makes words above 0x7FFF negative; for example, 0xFFFF
                    // becomes -1.
                    if (io.InstData != null)
                        ((gate_counter_inst_data)((object[])io.InstData)[0]).cv = (short)(m.Data[(io.Nr - m.Value) * 2 + 1] << 8 | m.Data[(io.Nr - m.Value) * 2]);
                }
            }
        }
        /// <summary>
        /// After this, IOmonitor must not run again until InitIOmonitor rebuilds the lists.
        /// </summary>
        public void EndIOmonitor(transfer tr)
        {
            monitor_Tc = null;
            monitor_Tv = null;
            monitor_Cc = null;
            monitor_Cv = null;
        }

    }

    public class gate_timer_type : plcsim.LDFBD_Mitsubishi_TimerCounter.gate_timer_type
    {
        public gate_timer_type(Main M) : base(M.LFMTCM) { }

        public override gate create(rung Owner)
        {
            return new gate_timer(Owner, this, m);
        }
    }

    public class gate_counter_type : plcsim.LDFBD_Mitsubishi_TimerCounter.gate_counter_type
    {
        public gate_counter_type(Main M) : base(M.LFMTCM) { }

        public override gate create(rung Owner)
        {
            return new gate_counter(Owner, this, m);
        }
    }
}
