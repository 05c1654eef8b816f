/*
 * Exercises the LDFBD_Mitsubishi_TimerCounter part. It covers the timer and counter types it adds,
 * its generator's naming and numbering of T and C IO, how setQval reaches a related element, and
 * how stopping the generator clears state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrasaRia.PLFile;
using plcsim;
using plcsim.LDFBD_Mitsubishi_TimerCounter;
using Xunit;

namespace Tests {
	public class TimerCounterTests {
		class Listener : IO_reference {
			public List<Tuple<IO, Reference_Reason>> heard = new List<Tuple<IO, Reference_Reason>>();
			public void IO_deleted(IO instance) { }
			public void IO_notify(IO instance, Reference_Reason reason) { heard.Add(Tuple.Create(instance, reason)); }
		}

		/// <summary>
		/// The part is the second plugin because the init text loads LDFBD first.
		/// </summary>
		static plcsim.LDFBD_Mitsubishi_TimerCounter.Main start(out PLCsim sim) {
			sim = Host.Start("LDFBD { } LDFBD_Mitsubishi_TimerCounter { }");
			return (plcsim.LDFBD_Mitsubishi_TimerCounter.Main)sim.Plugins[1];
		}

		/// <summary>
		/// Reads the quoted name back as a saved reference is read, resolving it through findIO
		/// with no locals.
		/// </summary>
		static IO named(PLCsim sim, datatype type, string name) {
			return sim.getIO(type, new plfile_load("\"" + name + "\""), null);
		}

		[Fact]
		public void LoadingAddsTheDataTypesNamedFromTheResourcesAndNeedsLDFBD() {
			PLCsim sim;
			var m = start(out sim);
			// BOOL and INT come first, so the part's types follow them.
			Assert.Equal(new[] { "timer_m", "counter_m" }, sim.Datatypes.Skip(2).Select(t => t.TypeName));
			Assert.Equal("Timer (Mitsubishi)", m.Type_timer.Name);
			Assert.Equal("Counter (Mitsubishi)", m.Type_counter.Name);
			var e = Assert.Throws<Exception>(() => Host.Start("LDFBD_Mitsubishi_TimerCounter { }"));
			Assert.Equal("Plugin LDFBD_Mitsubishi_TimerCounter depends on plugin LDFBD", e.Message);
		}

		[Fact]
		public void TheGeneratorNamesTimersAndCountersByArea() {
			PLCsim sim;
			var m = start(out sim);
			genIO gen = sim.IO_generator.OfType<genIO>().Single();
			// Either case is accepted, and six digits pass while seven are refused.
			foreach (string name in new[] { "T0", "t12", "C999999", "c3" }) Assert.True(gen.reservedName(name), name);
			foreach (string name in new[] { "T", "T1234567", "D1", "T1a", "CX" }) Assert.False(gen.reservedName(name), name);

			IO t3 = named(sim, m.Type_timer, "t3");
			Assert.Equal("T3", t3.Name);
			Assert.Equal(dataArea.PLC_Timer_M, t3.Area);
			Assert.Same(t3, sim.getIO(m.Type_timer, dataArea.PLC_Timer_M, 3));
			// Asked for BOOL, a timer's name yields its Q bit, the alternate IO that ofType hands
			// over.
			Assert.Same(((IO_timer)t3).Q, named(sim, sim.Type_bool, "T3"));
			IO c2 = named(sim, m.Type_counter, "C2");
			Assert.Equal(dataArea.PLC_Counter_, c2.Area);
			Assert.Same(((IO_counter)c2).Q, sim.getIO(sim.Type_bool, dataArea.PLC_Counter_, 2));

			// With T0 referenced, automatic timer requests hand out 1, 2 and then the existing T3,
			// whether asked in the timer area or in D. Counters number from 0.
			sim.getIO(m.Type_timer, dataArea.PLC_Timer_M, 0).References.Add(new Listener());
			Assert.Equal(1u, sim.getIO(m.Type_timer, dataArea.PLC_Timer_M).Nr);
			Assert.Equal(2u, sim.getIO(m.Type_timer, dataArea.PLC_Integer_D).Nr);
			Assert.Same(t3, sim.getIO(m.Type_timer, dataArea.PLC_Timer_M));
			Assert.Equal(0u, sim.getIO(m.Type_counter, dataArea.PLC_Integer_D).Nr);
		}

		[Fact]
		public void SetQvalReachesTheRelatedElementAndNotifiesReferences() {
			PLCsim sim;
			var m = start(out sim);
			var t1 = (IO_timer)named(sim, m.Type_timer, "T1");
			var t2 = (IO_timer)named(sim, m.Type_timer, "T2");
			Listener listener = new Listener();
			t1.References.Add(listener);
			t1.RelatedIO = t2;
			// Only t1.RelatedIO is set, yet clearing t2 must clear t1 too.
			t1.setQval(true);
			Assert.True(t2.Q.Value);
			Assert.True(t1.DisplayAsOn);
			Assert.Contains(Tuple.Create((IO)t1, Reference_Reason.Changed), listener.heard);
			t2.setQval(false);
			Assert.False(t1.Q.Value);

			var c1 = (IO_counter)named(sim, m.Type_counter, "C1");
			var c2 = (IO_counter)named(sim, m.Type_counter, "C2");
			c1.References.Add(listener);
			c1.RelatedIO = c2;
			c1.setQval(true);
			Assert.True(c2.Q.Value);
			Assert.True(c1.DisplayAsOn);
			Assert.Contains(Tuple.Create((IO)c1, Reference_Reason.Changed), listener.heard);
			c2.setQval(false);
			Assert.False(c1.Q.Value);
		}

		[Fact]
		public void StoppingTheGeneratorClearsQAndElapsedState() {
			PLCsim sim;
			var m = start(out sim);
			var t = (IO_timer)named(sim, m.Type_timer, "T4");
			var c = (IO_counter)named(sim, m.Type_counter, "C4");
			((gate_timer_inst_data)((object[])t.InstData)[0]).time = 2.5;
			((gate_counter_inst_data)((object[])c.InstData)[0]).cv = 3;
			t.setQval(true);
			c.setQval(true);

			// Stopping the generator directly must reset Q and zero the elapsed time and count
			// kept in each InstData array's first entry.
			sim.IO_generator.OfType<genIO>().Single().stopSim();
			Assert.False(t.Q.Value);
			Assert.False(c.Q.Value);
			Assert.Equal(0, ((gate_timer_inst_data)((object[])t.InstData)[0]).time);
			Assert.Equal(0, ((gate_counter_inst_data)((object[])c.InstData)[0]).cv);
		}
	}
}
