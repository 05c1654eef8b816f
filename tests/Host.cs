using System;
using System.IO;
using DrasaRia.PLFile;
using plcsim;

namespace Tests {
	/// <summary>
	/// Starts the host stand-in as the host does: language, the parts of the init text, a new file.
	/// </summary>
	static class Host {
		public static PLCsim Start(string init, PLCsim sim = null) {
			sim = sim ?? new PLCsim(IntPtr.Zero);
			sim.initLang();
			sim.Init(init);
			sim.fileNew();
			return sim;
		}

		public static string Save(Action<plfile_save> save) {
			StringWriter w = new StringWriter();
			save(new plfile_save(w));
			return w.ToString();
		}
	}
}
