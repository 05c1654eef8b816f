/*
 * Each listed part, loaded after LDFBD, must make its gate ids resolvable through LDFBD's creators
 * from its own namespace, and join Edit_extensions only where marked. Loaded alone, it must fail
 * with a dependency message. A second test checks that each part's assembly packs resources.baml
 * into its g.resources.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using plcsim;
using plcsim.LDFBD;
using Xunit;

namespace Tests {
	public class LDFBDExtensionTests {
		[Fact]
		public void ExtensionsJoinLDFBDAndNeedIt() {
			var parts = new[] {
				new { name = "LDFBD_Analog_base_EN", ids = new[] { "MOVE", "ADD", "SUB", "MUL", "DIV", "AND_W", "OR_W" }, extension = true },
				new { name = "LDFBD_Compare", ids = new[] { "Compare" }, extension = true },
				new { name = "LDFBD_INCDEC", ids = new[] { "INCDEC" }, extension = true },
				new { name = "LDFBD_Mitsubishi", ids = new[] { "BoolIN", "BoolOUT", "AND", "OR" }, extension = false },
				new { name = "LDFBD_TRIG", ids = new[] { "TRIG" }, extension = true },
			};
			foreach (var part in parts) {
				PLCsim sim = Host.Start("LDFBD { } " + part.name + " { }");
				plcsim.LDFBD.Main ldfbd = ((ldfbd_type)sim.Language_types.Single()).The_plugin;
				PLCsimPlugin main = sim.Plugins[1];
				foreach (string id in part.ids) {
					gate_type creator = ldfbd.GetGateCreator(id);
					Assert.Equal(id, creator.TypeId);
					Assert.Equal(main.GetType().Namespace, creator.GetType().Namespace);
				}
				// LDFBD_Mitsubishi is the one entry that adds gates without being an edit
				// extension.
				Assert.Equal(part.extension, ldfbd.Edit_extensions.Contains(main as ldfbd_edit_extension));

				// Init rethrows the constructor's inner exception, so the exact type Exception and
				// its message arrive unwrapped.
				var e = Assert.Throws<Exception>(() => Host.Start(part.name + " { }"));
				Assert.Equal("Plugin " + part.name + " depends on plugin LDFBD", e.Message);
			}
		}

		[Fact]
		public void EachPartPacksItsCommandTemplatesWhereItMergesThemFrom() {
			foreach (string name in new[] { "LDFBD", "LDFBD_Analog_base_EN", "LDFBD_Compare", "LDFBD_INCDEC", "LDFBD_Mitsubishi_TimerCounter", "LDFBD_TRIG" }) {
				Assembly asm = Assembly.Load(name);
				using (ResourceReader reader = new ResourceReader(asm.GetManifestResourceStream(name + ".g.resources")))
					Assert.Contains("resources.baml", reader.Cast<System.Collections.DictionaryEntry>().Select(e => (string)e.Key));
			}
		}
	}
}
