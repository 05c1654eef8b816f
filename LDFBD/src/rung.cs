using System;
using System.Collections.ObjectModel;
using System.Windows;
using DrasaRia.PLFile;

namespace plcsim.LDFBD {
	/// <summary>
	/// One rung of an LD/FBD program: its top gate (the end of the rung, from which every other
	/// gate is reached), a comment, and the editor's selection within it.
	/// </summary>
	public class rung : PLCsimItem {
		ldfbd owner;
		gate topgate;
		bool selected, collapsed, selectedLDpin;
		string comment = "";
		pin_base theSelectedPin;
		ObservableCollection<gate> selectedLD = new ObservableCollection<gate>();

		public rung(ldfbd Owner) : base(Owner.Sim) {
			owner = Owner;
			selectedLD.CollectionChanged += (s, e) => {
				// a gate joining the selection makes this rung the editor's selected rung
				if (e.NewItems != null && owner.The_editor != null) owner.The_editor.rungList.SelectedItem = this;
				updateTools();
			};
		}

		public ldfbd Owner { get { return owner; } }

		/// <summary>
		/// Setting a gate on the last rung appends a new empty rung, so one empty rung always ends
		/// the list.
		/// </summary>
		public gate Topgate {
			get { return topgate; }
			set {
				if (topgate != value) {
					topgate = value;
					OnPropertyChanged("Topgate");
					OnPropertyChanged("TopLD");
					OnModified();
					if (value != null && owner.Rungs.Count > 0 && owner.Rungs[owner.Rungs.Count - 1] == this)
						owner.Rungs.Add(new rung(owner));
				}
			}
		}

		/// <summary>
		/// A coil on top with a signal shows that signal's view (its source, then all its coils).
		/// </summary>
		public FrameworkElement TopLD {
			get {
				if (topgate == null) return null;
				OutGate_bool coil = topgate as OutGate_bool;
				if (coil != null && coil.Pin.Signal != null) return ((signal_bool)coil.Pin.Signal).LD;
				return topgate.LD;
			}
		}

		/// <summary>
		/// True while the rung's gates are read from a file, so they do not make default pins.
		/// </summary>
		public bool IsLoading { get; private set; }

		public bool Selected {
			get { return selected; }
			set { if (selected != value) { selected = value; OnPropertyChanged("Selected"); } }
		}

		public bool Collapsed {
			get { return collapsed; }
			set { if (collapsed != value) { collapsed = value; OnPropertyChanged("Collapsed"); } }
		}

		public string Comment {
			get { return comment; }
			set { if (comment != value) { comment = value ?? ""; OnPropertyChanged("Comment"); OnModified(); } }
		}

		public string Headline {
			get { return (owner.Rungs.IndexOf(this) + 1) + "  " + (topgate == null ? "" : topgate.getOutputText()); }
		}

		public string IL {
			get { return topgate == null ? "" : topgate.getIL(); }
		}

		public void OnModified() {
			OnPropertyChanged("Headline");
			OnPropertyChanged("IL");
		}

		#region selection

		/// <summary>
		/// The selected gates; with SelectedLDpin a single gate whose pin is selected.
		/// </summary>
		public ObservableCollection<gate> SelectedLD { get { return selectedLD; } }

		public bool SelectedLDpin {
			get { return selectedLDpin; }
			private set { if (selectedLDpin != value) { selectedLDpin = value; OnPropertyChanged("SelectedLDpin"); } }
		}

		/// <summary>
		/// The pin new elements attach to, or null where the selected pin has none.
		/// </summary>
		public pin_base TheSelectedPin {
			get { return theSelectedPin; }
			private set { if (theSelectedPin != value) { theSelectedPin = value; OnPropertyChanged("TheSelectedPin"); } }
		}

		public void clearSelectionLD() {
			foreach (gate g in selectedLD) g.clearSelection();
			TheSelectedPin = null;
			SelectedLDpin = false;
			selectedLD.Clear();
		}

		public void setSelectionLDgate(gate g) {
			clearSelectionLD();
			g.SelectedGateLD = true;
			selectedLD.Add(g);
		}

		/// <summary>
		/// Selects a pin of g: flagName (and flagName2, where given) name the gate's flags that show
		/// the selected pin.
		/// </summary>
		public void setSelectionLDpin(gate g, pin_base pin, string flagName, string flagName2 = null) {
			clearSelectionLD();
			g.GetType().GetProperty(flagName).SetValue(g, true, null);
			if (flagName2 != null) g.GetType().GetProperty(flagName2).SetValue(g, true, null);
			TheSelectedPin = pin;
			SelectedLDpin = true;
			selectedLD.Add(g);
		}

		/// <summary>
		/// Selects every gate whose view meets the rectangle between the two points. The gates add
		/// themselves before their flags are set, so the tools are refreshed once more after that.
		/// </summary>
		public void setSelectionDragLD(FrameworkElement reference, Point from, Point to) {
			clearSelectionLD();
			if (topgate != null)
				topgate.setSelectionDragLD(reference, Math.Min(from.X, to.X), Math.Min(from.Y, to.Y), Math.Max(from.X, to.X), Math.Max(from.Y, to.Y), null);
			foreach (gate g in selectedLD) g.SelectedGateLD = true;
			updateTools();
		}

		void updateTools() {
			if (owner.The_editor != null) owner.The_editor.ToolWnd.updateTools();
		}

		#endregion

		#region save and load

		/// <summary>
		/// A block with the comment and the top gate, written like the gates on a pin: its TypeId
		/// and a block of its properties.
		/// </summary>
		public void save(plfile_save file) {
			using (plfile_save f = file.startBlock()) {
				if (comment != "") {
					f.writeId("comment");
					f.writeString(comment);
				}
				if (topgate != null) {
					f.writeId("top");
					f.writeId(topgate.Type.TypeId);
					using (plfile_save f2 = f.startBlock()) topgate.save(f2);
				}
			}
		}

		public void load(plfile_load file) {
			IsLoading = true;
			try {
				using (plfile_load f = file.startBlock(true)) {
					while (f.findNext()) {
						string prop = f.readId();
						switch (prop) {
							case "comment":
								Comment = f.readString();
								break;
							case "top":
								string id = f.readId();
								gate_type type = owner.Plugin.GetGateCreator(id);
								if (type == null)
									f.error(Sim.Lng.GetString("Err_LoadUnknown") + " " + string.Format(owner.Plugin.Lng.GetString("ErrLoadUnknownGate"), id));
								gate g = type.create(this);
								using (plfile_load f2 = f.startBlock(true)) {
									while (f2.findNext()) {
										string command = f2.readId();
										if (!g.load(command, f2))
											f2.error(Sim.Lng.GetString("Err_LoadUnknown") + " " + string.Format(owner.Plugin.Lng.GetString("ErrLoadUnknownGateCmd"), id, command));
									}
								}
								Topgate = g;
								break;
							default:
								f.error(Sim.Lng.GetString("Err_LoadUnknown") + " " + prop);
								break;
						}
					}
				}
			}
			finally {
				IsLoading = false;
			}
		}

		#endregion
	}
}
