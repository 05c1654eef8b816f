/*
 * Xunit tests that start a simulator from a plugin list and check that the Mitsubishi
 * timer/counter transfer plugin works with the other plugins. The tests check that it replaces the
 * timer and counter gate creators, and that it refuses to load without both plugins it depends on.
 * They also drive the transfer routine in order: InitIOtransfer, startRung, transferIO and endRung
 * to encode a rung, then InitIOmonitor, IOmonitor and EndIOmonitor to read fake PLC memory back
 * into the IOs.
 */
using System;
using System.Linq;
using plcsim;
using plcsim.LDFBD;
using plcsim.LDFBD_Mitsubishi_TimerCounter;
using plcsim.Transfer_Mitsubishi;
using Xunit;

namespace Tests {
	public class TransferTimerCounterTests {
		const string parts = "LDFBD { } LDFBD_Mitsubishi { } LDFBD_Mitsubishi_TimerCounter { } Transfer_Mitsubishi { } Transfer_Mitsubishi_TimerCounter { }";

		/// <summary>
		/// Index 2 in Plugins follows the third name in parts.
		/// </summary>
		static transfer start(out plcsim.LDFBD_Mitsubishi_TimerCounter.Main m) {
			PLCsim sim = Host.Start(parts);
			m = (plcsim.LDFBD_Mitsubishi_TimerCounter.Main)sim.Plugins[2];
			return (transfer)sim.Current_transferRoutine;
		}

		[Fact]
		public void LoadingReplacesTheTimerAndCounterCreatorsAndNeedsBothParts() {
			PLCsim sim = Host.Start(parts);
			plcsim.LDFBD.Main ldfbd = ((ldfbd_type)sim.Language_types.Single()).The_plugin;
			Assert.IsType<plcsim.Transfer_Mitsubishi_TimerCounter.gate_timer_type>(ldfbd.GetGateCreator("Timer_M"));
			Assert.IsType<plcsim.Transfer_Mitsubishi_TimerCounter.gate_counter_type>(ldfbd.GetGateCreator("Counter_M"));
			// Plugins[4] is the fifth name in parts, and it must be the only IO transfer routine
			// the transfer routine holds.
			Assert.Same(sim.Plugins[4], ((transfer)sim.Current_transferRoutine).IOtransferRoutines.Single());

			// Each of these starts leaves out one dependency, and the message names the missing
			// plugin.
			var e = Assert.Throws<Exception>(() => Host.Start("LDFBD { } LDFBD_Mitsubishi { } LDFBD_Mitsubishi_TimerCounter { } Transfer_Mitsubishi_TimerCounter { }"));
			Assert.Equal("Plugin Transfer_Mitsubishi_TimerCounter depends on plugin Transfer_Mitsubishi", e.Message);
			e = Assert.Throws<Exception>(() => Host.Start("LDFBD { } LDFBD_Mitsubishi { } Transfer_Mitsubishi { } Transfer_Mitsubishi_TimerCounter { }"));
			Assert.Equal("Plugin Transfer_Mitsubishi_TimerCounter depends on plugin LDFBD_Mitsubishi_TimerCounter", e.Message);
		}

		[Fact]
		public void TimersAndCountersAreWrittenAsLetterAndNumberAndMonitoredFromThePLC() {
			plcsim.LDFBD_Mitsubishi_TimerCounter.Main m;
			transfer tr = start(out m);
			var t5 = (IO_timer)m.Sim.getIO(m.Type_timer, dataArea.PLC_Timer_M, 5);
			var c300 = (IO_counter)m.Sim.getIO(m.Type_counter, dataArea.PLC_Counter_, 300);

			tr.InitIOtransfer();
			tr.startRung();
			tr.transferIO(t5);
			tr.transferIO(m.Sim.findIO(m.Sim.Type_int, "K50", null));
			tr.transferIO(c300.Q);
			tr.endRung();
			// Each operand takes three bytes: a letter, then a 16-bit little-endian number, so
			// C300 = 0x12C gives 0x2C, 1.
			Assert.Equal(new byte[] { (byte)'T', 5, 0, (byte)'K', 50, 0, (byte)'C', 0x2C, 1 }, tr.Rungs.Single());

			foreach (char device in "TC") {
				tr.PLC[(short)device, comwrapper.MI_CONT] = new byte[0x1000];
				tr.PLC[(short)device, comwrapper.MI_REG] = new byte[0x1000];
			}
			// Contacts sit at 0x800 plus the index, and values at 0x80 plus twice the index as
			// little-endian words.
			tr.PLC[(short)'T', comwrapper.MI_CONT][0x800 + 5] = 1;
			tr.PLC[(short)'T', comwrapper.MI_REG][0x80 + 5 * 2] = 25;
			tr.PLC[(short)'C', comwrapper.MI_CONT][0x800 + 300] = 1;
			// Setting the high byte alone makes the count 1×256 = 256.
			tr.PLC[(short)'C', comwrapper.MI_REG][0x80 + 300 * 2 + 1] = 1;
			tr.InitIOmonitor();
			tr.IOmonitor();
			tr.EndIOmonitor();
			Assert.True(t5.Q.Value);
			// The raw value 25 is expected to read back as 2.5.
			Assert.Equal(2.5, ((gate_timer_inst_data)((object[])t5.InstData)[0]).time, 6);
			Assert.True(c300.Q.Value);
			Assert.Equal(256, ((gate_counter_inst_data)((object[])c300.InstData)[0]).cv);
		}

		[Fact]
		public void AFailedReadStopsMonitoring() {
			plcsim.LDFBD_Mitsubishi_TimerCounter.Main m;
			transfer tr = start(out m);
			tr.InitIOtransfer();
			tr.startRung();
			tr.transferIO(m.Sim.getIO(m.Type_timer, dataArea.PLC_Timer_M, 7));
			tr.endRung();
			// A 0x800-byte area cannot reach the timer's contact at 0x807.
			tr.PLC[(short)'T', comwrapper.MI_CONT] = new byte[0x800];
			tr.InitIOmonitor();
			Assert.Throws<MonitorCommunicationFailedException>(() => tr.IOmonitor());
		}
	}
}
