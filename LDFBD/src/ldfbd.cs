/*
 * The LD/FBD program of one POU, held as an ordered list of rungs. It creates its editor lazily
 * and saves the rungs inside a versioned block. It also drives each simulation cycle through every
 * rung's top gate. getInstData builds an array with one slot per rung: the top gate's instance
 * data, or null for an empty rung. simulate, monitor and stopSim index that array by rung
 * position, so it only matches while the rung list is unchanged.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using DrasaRia.PLFile;
using Microsoft.Win32;

namespace plcsim.LDFBD {
	public class ldfbd: lang {

		Main the_plugin;
		Editor the_editor;
		
		public Main Plugin { get { return the_plugin; } set { the_plugin=value; } }
		
		ObservableCollection<rung> rungs = new ObservableCollection<rung>();

		public double sim_deltaT;
		public bool dispInstance = true;
	
		public ldfbd(pou p, lang_type type, Main plugin): base(p, type) {
			the_plugin = plugin;
			// A new program starts with one empty rung.
			rungs.Add(new rung(this));
			rungs.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(rungs_CollectionChanged);
		}

		void rungs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
			// Any change to the list refreshes every rung's Headline.
			foreach (rung r in rungs) r.OnPropertyChanged("Headline");
		}
		
		public override editWnd edit() {
			if (the_editor==null) { the_editor = new Editor(this); OnPropertyChanged("The_editor"); }
			// A program with only one rung gets that rung selected automatically.
			if (rungs.Count==1) the_editor.rungList.SelectedIndex = 0;
			the_editor.UpdateViewMenu();
			return the_editor;
		}
		
		public Editor The_editor { get { return the_editor; } }
		
		public ObservableCollection<rung> Rungs { get { return rungs; } }
		
		public override void save(plfile_save file) {
			using (plfile_save _file = file.startBlock()) {
				//version
				_file.writeUI32(0);
				//rungs
				foreach (rung r in rungs) r.save(_file);
			}
		}

		public override void load(plfile_load file) {
			// Also drops the default rung, so a file with no rung blocks leaves the list empty,
			// which IsEmpty still counts as empty.
			rungs.Clear();
			using (plfile_load _file = file.startBlock(true)) {
				if (_file.readUI32()>0) //version
					_file.error(Plugin.Lng.GetString("ErrLoadOldVer"));
				while (_file.findNext()) { //rungs
					rung new_rung = new rung(this);
					new_rung.load(_file);
					rungs.Add(new_rung);
				}
			}
		}
		 
		public override object getInstData() {
			// Deselects any rung in the editor before the simulation snapshot is taken.
			if (the_editor!=null) the_editor.rungList.SelectedItem = null;
			//clear last empty rungs
			while (rungs.Count>2 && rungs[rungs.Count-1].Topgate==null && rungs[rungs.Count-2].Topgate==null)
				rungs.RemoveAt(rungs.Count-1);

			int cnt = rungs.Count;
			object[] res = new object[cnt];
			
			for (int I=0; I<cnt; I++)
				if (rungs[I].Topgate!=null) res[I] = rungs[I].Topgate.getInstData(null);

			return res;
		}

		public override void simulate(double deltaT, object instData) {
			try {
			// Stored so that gates can read the current cycle time.
			sim_deltaT = deltaT;
			int cnt = rungs.Count;
			
			for (int I=0; I<cnt; I++)
				if (rungs[I].Topgate!=null) rungs[I].Topgate.simulate(((object[])instData)[I], null);
			}
			catch(Exception) { }//ignored
		}

		/// <summary>
		/// Mirrors simulate: the gates show the state without writing IO.
		/// </summary>
		public override void monitor(object instData) {
			try {
			int cnt = rungs.Count;
			
			for (int I=0; I<cnt; I++)
				if (rungs[I].Topgate!=null) rungs[I].Topgate.monitor(((object[])instData)[I], null);
			}
			catch(Exception) { }//ignored
		}

		public override void stopSim() {
			try {
			int cnt = rungs.Count;
			
			for (int I=0; I<cnt; I++)
				if (rungs[I].Topgate!=null) rungs[I].Topgate.stopSim(null);
			}
			catch(Exception) { }//ignored
		}
		
		public override bool IsEmpty {
			get {
				// Empty means no rungs, or a single rung without a top gate.
				return rungs.Count==0 || (rungs.Count==1 && rungs[0].Topgate==null);
			}
		}
	}
}
