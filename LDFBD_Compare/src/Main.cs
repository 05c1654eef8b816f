/*
 * Adds a comparison gate to the LDFBD language. The constructor finds the loaded ldfbd_type and
 * registers itself as an edit extension and a gate creator. beginEdit then fills each editor's
 * compare menu.
 */
using System;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Compare
{
	public class Main : PLCsimPlugin,ldfbd_edit_extension
	{
		private ldfbd_type lf;
		
		public Main(PLCsim Sim,DrasaRia.PLFile.plfile_load init) : base(Sim)
		{
			// lf is reassigned on every pass, so it is null if no entry is an ldfbd_type or the
			// list is empty.
			foreach (lang_type l in Sim.Language_types)
				if ((lf=l as ldfbd_type)!=null)
					break;
			if (lf==null)
				throw new Exception("Plugin LDFBD_Compare depends on plugin LDFBD");
			lf.The_plugin.Edit_extensions.Add(this);
			lf.The_plugin.AddGateCreator(new gate_compare_type(this));
		}

		public ldfbd_type LF { get { return lf; } }

		public void beginEdit(Editor newEdit)
		{
			Sim.Wnd.MergeResourceDictionary("/LDFBD_Compare;component/resources.xaml");

			// One command for each of the six compare modes, each sharing this plugin instance.
			newEdit.Cm_compare.Items.Add(new cmd_compare(newEdit,this,gate_compare.compare_modes.EQ));
			newEdit.Cm_compare.Items.Add(new cmd_compare(newEdit,this,gate_compare.compare_modes.NE));
			newEdit.Cm_compare.Items.Add(new cmd_compare(newEdit,this,gate_compare.compare_modes.LT));
			newEdit.Cm_compare.Items.Add(new cmd_compare(newEdit,this,gate_compare.compare_modes.LE));
			newEdit.Cm_compare.Items.Add(new cmd_compare(newEdit,this,gate_compare.compare_modes.GT));
			newEdit.Cm_compare.Items.Add(new cmd_compare(newEdit,this,gate_compare.compare_modes.GE));
		}

		public void endEdit(Editor newEdit)
		{
		}
	}
}
