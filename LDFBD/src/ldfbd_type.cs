/*
 * The language type registered by Main: it reports id "LDFBD" and a localized name, and creates an
 * ldfbd bound to the plugin for each POU.
 */
using System.Windows;
using Microsoft.Win32;

namespace plcsim.LDFBD {
	public class ldfbd_type : lang_type {
		Main the_plugin;
		
		public Main The_plugin { get { return the_plugin; } }
		
		public ldfbd_type (Main plugin): base(plugin.Sim) {
			the_plugin = plugin;
		}

		public override string Name { get { return the_plugin.Lng.GetString("LDandFBD"); } }
		public override string Id { get { return "LDFBD"; } }

		public override lang Create(pou p) {
			return new ldfbd(p, this, the_plugin);
		}
	}
}
