/*
 * Checks the LDFBD language: its registration, the view settings read from config and written
 * back, the save and load round trip of rungs, and the refusal of files with a newer version or an
 * unknown element.
 */
using System;
using System.IO;
using System.Linq;
using DrasaRia.PLFile;
using plcsim;
using plcsim.LDFBD;
using Xunit;

namespace Tests {
	public class LDFBDTests {
		[Fact]
		public void LoadingRegistersTheLanguageAndReadsBothViewModesFromConfig() {
			PLCsim sim = new PLCsim(IntPtr.Zero);
			// The part reads these strings while loading, so they are set before Host.Start; "0"
			// gives LD and "1" gives Top.
			sim.SetConfigString("PLCSIM_LDFBD_ViewIL", "0");
			sim.SetConfigString("PLCSIM_LDFBD_ViewComment", "1");
			Host.Start("LDFBD { }", sim);

			ldfbd_type type = (ldfbd_type)sim.Language_types.Single();
			Assert.Equal("LDFBD", type.Id);
			Assert.Equal("Ladder diagram and function block diagram (LD/FBD)", type.Name);
			plcsim.LDFBD.Main main = type.The_plugin;
			Assert.Equal(viewModes.LD, main.ViewMode);
			Assert.Equal(viewCommentModes.Top, main.ViewCommentMode);
			foreach (string id in new[] { "BoolIN", "BoolOUT", "AND", "OR" })
				Assert.Equal(id, main.GetGateCreator(id).TypeId);

			// Setting a mode writes config at once: LD_IL stores "1" and None stores "0".
			main.ViewMode = viewModes.LD_IL;
			main.ViewCommentMode = viewCommentModes.None;
			Assert.Equal("1", sim.GetConfigString("PLCSIM_LDFBD_ViewIL"));
			Assert.Equal("0", sim.GetConfigString("PLCSIM_LDFBD_ViewComment"));
		}

		[Fact]
		public void RungsWithCommentsAndEmptyTopsSurviveSaveAndLoad() {
			PLCsim sim = Host.Start("LDFBD { }");
			ldfbd prg = (ldfbd)sim.Program.Lang;
			Assert.Single(prg.Rungs);
			prg.Rungs[0].Comment = "start \"pump\"";
			prg.Rungs.Add(new rung(prg));
			string text = Host.Save(prg.save);

			// A fresh ldfbd reads the text. The escaped quotes, the empty second comment and its
			// headline "2  " must come back, and saving again must give identical text.
			ldfbd again = (ldfbd)sim.Language_types[0].Create(sim.Program);
			again.load(new plfile_load(text));
			Assert.Equal(new[] { "start \"pump\"", "" }, again.Rungs.Select(r => r.Comment));
			Assert.All(again.Rungs, r => Assert.Null(r.Topgate));
			Assert.Equal("2  ", again.Rungs[1].Headline);
			Assert.Equal(text, Host.Save(again.save));
		}

		[Fact]
		public void AFileOfANewerVersionOrWithAnUnknownElementIsRefused() {
			PLCsim sim = Host.Start("LDFBD { }");
			ldfbd prg = (ldfbd)sim.Program.Lang;
			// The leading number is the file version; 1 is refused as newer, while 0 lets loading
			// go on to the unknown element.
			var e = Assert.Throws<InvalidDataException>(() => prg.load(new plfile_load("{ 1 { } }")));
			Assert.StartsWith("The program was saved by a newer version", e.Message);
			// An element of a part that is not loaded; a nested one needs a gate around it (WPF).
			e = Assert.Throws<InvalidDataException>(() => prg.load(new plfile_load("{ 0 { top Nonsense { } } }")));
			Assert.StartsWith("Unknown entry in the file: unknown element Nonsense (line 1", e.Message);
		}
	}
}
