/*
 * Settings panel that lists one IO per 16-point block as possible base addresses and writes the
 * selected one into the module's IOBase. While Sim.PrintOrRun is set, it restores the current base
 * instead of applying a change.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using plcsim;

namespace plcsim.HWC_DIO {

	public partial class Settings : UserControl {

		readonly HWC_DIO16 owner;
		private ObservableCollection<IO> io = new ObservableCollection<IO>();

		public Settings() { InitializeComponent(); }

		public Settings(HWC_DIO16 Owner) {

			owner = Owner;

			IO last = null;
			// With adressRange 16, the entries are addresses 0, 16, and so on up to 240.
			for (uint a = 0; a < ((HWC_DIO16_type)Owner.Type).plugin.adressRange; a++) {
				IO buffer = Owner.Sim.getIO(Owner.Sim.Type_bool, Owner.area, a * 16);

				io.Add(buffer);
				// The current base is preselected only if it is a multiple of 16 within the listed
				// range; otherwise nothing is selected.
				if (a * 16 == Owner.IOBase)
					last = buffer;
			}

			InitializeComponent();

			DataContext = this;
			BaseAdr.SelectedItem = last;
		}

		public HWC_DIO16 Owner {
			get { return owner; }
		}

		public ObservableCollection<IO> IO {
			get { return io; }
		}


		private void SelectionChanged(object sender, SelectionChangedEventArgs e) {

			if (owner.Sim.PrintOrRun) {
				// Reverts the list to the entry whose Nr equals the current IOBase, so nothing is
				// rebound.
				BaseAdr.SelectedItem = io.FirstOrDefault(x => x != null && x.Nr == owner.IOBase);
				return;
			}

			var v = BaseAdr.SelectedItem as IO;

			if (v != null) {
				// Assigning IOBase rebinds all sixteen points and updates the module's displayed
				// range.
				owner.IOBase = v.Nr;
			}
		}
	}
}
