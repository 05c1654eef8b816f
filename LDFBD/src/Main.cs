/*
 * Plugin entry point for the LD/FBD language. The constructor waits for the init file to finish
 * loading, then registers the language type and four gate types keyed by TypeId. It then reads two
 * view settings from config. The ViewMode and ViewCommentMode setters raise change notification
 * and write the choice back under the same config keys, so it is restored on the next start.
 */
using System.Windows;
using System.Collections.Generic;
using DrasaRia.PLFile;
using Microsoft.Win32;

namespace plcsim.LDFBD {
	public class Main: PLCsimPlugin {
		/// <summary>
		/// Maps a gate's TypeId string to the factory that creates it, for use by GetGateCreator.
		/// </summary>
		Dictionary<string, gate_type> gate_creators = new Dictionary<string, gate_type>();

		viewModes viewMode = viewModes.LD_IL;
		viewCommentModes viewCommentMode = viewCommentModes.Right;

		public Main (PLCsim Sim, plfile_load init): base(Sim) {
			lng = new LngInfo(Sim, "LDFBD.Res", typeof(Main).Assembly);
			
			//wait of loading init
			while (0==(init.status&3)) ;
			
			Sim.Language_types.Add(new ldfbd_type(this));
			
			AddGateCreator(new OutGate_bool_type(this));
			AddGateCreator(new InGate_bool_type(this));
			AddGateCreator(new logic_and_type(this));
			AddGateCreator(new logic_or_type(this));
			
			// Unknown or missing config values keep the LD_IL and Right defaults.
			switch (Sim.GetConfigString("PLCSIM_LDFBD_ViewIL")) {
				case "0": viewMode = viewModes.LD; break;
				case "1": viewMode = viewModes.LD_IL; break;
			}
			switch (Sim.GetConfigString("PLCSIM_LDFBD_ViewComment")) {
				case "0": viewCommentMode = viewCommentModes.None; break;
				case "1": viewCommentMode = viewCommentModes.Top; break;
				case "2": viewCommentMode = viewCommentModes.Right; break;
			}
		}
		
		public void AddGateCreator(gate_type creator) {
			// A later creator with the same TypeId replaces the earlier one rather than throwing.
			gate_creators[creator.TypeId] = creator;
		}
		
		/// <summary>
		/// Returns null for an unregistered TypeId, such as an unknown gate type in a file.
		/// </summary>
		public gate_type GetGateCreator(string id) {
			gate_type creator;
			gate_creators.TryGetValue(id, out creator);
			return creator;
		}
		
		public viewModes ViewMode {
			get { return viewMode; }
			set {
				if (viewMode!=value) {
					viewMode=value; OnPropertyChanged("ViewMode");
					switch (value) {
						// The written codes are the same ones the constructor reads back.
						case viewModes.LD: Sim.SetConfigString("PLCSIM_LDFBD_ViewIL", "0"); break;
						case viewModes.LD_IL: Sim.SetConfigString("PLCSIM_LDFBD_ViewIL", "1"); break;
					}
				}
			}
		}
		
		public viewCommentModes ViewCommentMode {
			get { return viewCommentMode; }
			set {
				if (viewCommentMode!=value) {
					viewCommentMode=value; OnPropertyChanged("ViewCommentMode");
					switch (value) {
						// None, Top and Right map to "0", "1" and "2", matching the constructor's
						// switch.
						case viewCommentModes.None: Sim.SetConfigString("PLCSIM_LDFBD_ViewComment", "0"); break;
						case viewCommentModes.Top: Sim.SetConfigString("PLCSIM_LDFBD_ViewComment", "1"); break;
						case viewCommentModes.Right: Sim.SetConfigString("PLCSIM_LDFBD_ViewComment", "2"); break;
					}
				}
			}
		}
		
		/// <summary>
		/// Returned by reference, so callers register edit extensions by adding to this list
		/// directly.
		/// </summary>
		List<ldfbd_edit_extension> edit_extensions = new List<ldfbd_edit_extension>();
		public List<ldfbd_edit_extension> Edit_extensions { get { return edit_extensions; } }
	}
}
