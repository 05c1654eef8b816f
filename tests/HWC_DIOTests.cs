/*
 * The HWC_DIO init block gives the address range, 8 when written and 16 when empty, and loading
 * registers the DI16 and DO16 card types.
 */
using System;
using System.Linq;
using plcsim;
using Xunit;

namespace Tests {
	public class HWC_DIOTests {
		[Fact]
		public void LoadingRegistersTheCardTypesAndReadsTheAddressRange() {
			PLCsim sim = Host.Start("HWC_DIO { 8 }");
			Assert.Equal(new[] { "DI16", "DO16" }, sim.HWmodule_types.Select(t => t.TypeId));
			Assert.Equal(8u, ((plcsim.HWC_DIO.Main)sim.Plugins.Single()).adressRange);
			Assert.Equal(16u, ((plcsim.HWC_DIO.Main)Host.Start("HWC_DIO { }").Plugins.Single()).adressRange);
		}
	}
}
