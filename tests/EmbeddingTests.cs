/*
 * Checks that a host started through Module1 keeps its config strings and its run-mode and close
 * answers on the object_global_plcsim side, so set and get calls on the PLCsim reach that object.
 */
using System;
using plcsim;
using plcsim.LDFBD;
using Xunit;

namespace Tests {
	public unsafe class EmbeddingTests {
		/// <summary>
		/// The unlock call follows the get whether or not it returned null, and the text is copied
		/// into a managed string before unlocking.
		/// </summary>
		static string nativeConfig(object_global_plcsim* o, string key) {
			fixed (char* k = key) {
				char* v = Module1.object_global_plcsim_get_config_string(o, k);
				string s = v == null ? null : new string(v);
				Module1.object_global_plcsim_get_config_string_unlock(o);
				return s;
			}
		}

		[Fact]
		public void ConfigStringsLiveOnTheNativeSide() {
			object_global_plcsim* o = Module1.object_global_plcsim_create();
			// Set on the native side before start, "0" must make the LDFBD part load in LD view.
			fixed (char* k = "PLCSIM_LDFBD_ViewIL", v = "0")
				Module1.object_global_plcsim_set_config_string(o, k, v);
			PLCsim sim = Module1.object_global_plcsim_start(o, "LDFBD { }", IntPtr.Zero);

			Assert.Equal(viewModes.LD, ((ldfbd_type)sim.Language_types[0]).The_plugin.ViewMode);
			Assert.NotNull(sim.Program);
			sim.SetConfigString("PLCSIM_LDFBD_ViewComment", "1");
			Assert.Equal("1", sim.GetConfigString("PLCSIM_LDFBD_ViewComment"));
			Assert.Equal("1", nativeConfig(o, "PLCSIM_LDFBD_ViewComment"));
			Assert.Null(sim.GetConfigString("unknown"));
		}

		[Fact]
		public void RunModeRequestsAndCloseAnswersGoThroughTheNativeSide() {
			object_global_plcsim* o = Module1.object_global_plcsim_create();
			PLCsim sim = Module1.object_global_plcsim_start(o, "", IntPtr.Zero);
			// RUN records request 1 and monitor request 2, yet sim.Run stays stop.
			sim.trySetRunMode(PLCsim.runModes.RUN);
			Assert.Equal(1, o->runRequest);
			sim.trySetRunMode(PLCsim.runModes.monitor);
			Assert.Equal(2, o->runRequest);
			Assert.Equal(PLCsim.runModes.stop, sim.Run);

			o->allowClose = false;
			o->notifyClose = true;
			Assert.False(sim.allowClose());
			Assert.True(sim.notifyClose());
		}
	}
}
