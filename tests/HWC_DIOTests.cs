using System;
using System.Linq;
using plcsim;
using Xunit;

namespace Tests {
	public class HWC_DIOTests {
		static PLCsim start(string init) {
			PLCsim sim = new PLCsim(IntPtr.Zero);
			sim.initLang();
			sim.Init(init);
			sim.fileNew();
			return sim;
		}

		[Fact]
		public void LoadingRegistersTheCardTypesAndReadsTheAddressRange() {
			PLCsim sim = start("HWC_DIO { 8 }");
			Assert.Equal(new[] { "DI16", "DO16" }, sim.HWmodule_types.Select(t => t.TypeId));
			Assert.Equal(8u, ((plcsim.HWC_DIO.Main)sim.Plugins.Single()).adressRange);
			Assert.Equal(16u, ((plcsim.HWC_DIO.Main)start("HWC_DIO { }").Plugins.Single()).adressRange);
		}
	}
}
