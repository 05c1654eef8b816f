/*
 * Registers the analog word operations (move, add, subtract, multiply, divide, word AND and word
 * OR) with an already loaded LDFBD language plugin. The constructor finds the LDFBD language among
 * the simulator's language types. It then registers this object as an edit extension and adds one
 * gate creator per operation. beginEdit later adds the matching commands to an editor's register
 * and mathematic menus.
 */
using System;
using DrasaRia;
using DrasaRia.PLFile;
using DrasaRia.PLFile.wordAPI;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	public class Main : PLCsimPlugin, ldfbd_edit_extension
	{
		ldfbd_type						lf;

		public Main ( PLCsim Sim, plfile_load init ): base ( Sim )
		{
			// The loop stops at the first language type that is an ldfbd_type; if none matches, lf
			// stays null.
			foreach ( lang_type lang in Sim.Language_types )
			{
				if ( (lf = lang as ldfbd_type ) != null )
					break;
			}
			// Construction fails here because every gate creator below needs lf.The_plugin.
			if ( lf == null )
				throw new Exception ( "Plugin LDFBD_Analog_base_EN depends on plugin LDFBD" );

            lf.The_plugin.Edit_extensions.Add(this);
            lf.The_plugin.AddGateCreator(new gate_move_type(this));
            lf.The_plugin.AddGateCreator(new gate_add_type(this));
            lf.The_plugin.AddGateCreator(new gate_sub_type(this));
            lf.The_plugin.AddGateCreator(new gate_mul_type(this));
            lf.The_plugin.AddGateCreator(new gate_div_type(this));
            lf.The_plugin.AddGateCreator(new gate_and_word_type(this));
            lf.The_plugin.AddGateCreator(new gate_or_word_type(this));
		}

		public ldfbd_type LF
		{
			get
			{
				return lf;
			}
		}

		public void beginEdit ( Editor newEdit )
		{
			// Loads this assembly's resources.xaml into the simulator window before the commands
			// are added.
			Sim.Wnd.MergeResourceDictionary ( "/LDFBD_Analog_base_EN;component/resources.xaml" );

            newEdit.Cm_register.Items.Add(new cmd_move(newEdit, this));

            newEdit.Cm_mathematic.Items.Add(new cmd_add(newEdit, this));
            newEdit.Cm_mathematic.Items.Add(new cmd_sub(newEdit, this));
            newEdit.Cm_mathematic.Items.Add(new cmd_mul(newEdit, this));
            newEdit.Cm_mathematic.Items.Add(new cmd_div(newEdit, this));

            // The word AND and OR commands go into the register menu after MOVE, not into the
            // mathematic menu.
            newEdit.Cm_register.Items.Add(new cmd_and_word(newEdit, this));
            newEdit.Cm_register.Items.Add(new cmd_or_word(newEdit, this));
        }

		/// <summary>
		/// Nothing is removed when an editor ends.
		/// </summary>
		public void endEdit ( Editor newEdit )
		{
		}
	}
}
