/*
 * A tool window holding commands and command groups built from an Editor, whose enabled state
 * updateTools refreshes. A click finds its command through the clicked element's DataContext, runs
 * it, then refreshes every tool, because one command can change what the others allow.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace plcsim.LDFBD {
	/// <summary>
	/// The editor's tool window: the LDFBD commands, then the editor's command groups, whose items
	/// drop down. Each is enabled as its updateTool allows.
	/// </summary>
	public partial class toolWndLD : toolWnd {
		Editor owner;
		ObservableCollection<command> commands = new ObservableCollection<command>();
		ObservableCollection<command_group> groups = new ObservableCollection<command_group>();

		public toolWndLD() {
			InitializeComponent();
		}

		public toolWndLD(Editor Owner) {
			owner = Owner;
			// Commands and groups are listed in the order they are added here.
			commands.Add(new cmd_insertrung(Owner));
			commands.Add(new cmd_delete(Owner));
			commands.Add(new cmd_moveup(Owner));
			commands.Add(new cmd_movedown(Owner));
			commands.Add(new cmd_newcontact(Owner));
			commands.Add(new cmd_newcontact_inverted(Owner));
			commands.Add(new cmd_newout(Owner));
			commands.Add(new cmd_newout_set(Owner));
			commands.Add(new cmd_newout_reset(Owner));
			groups.Add(Owner.Cm_bitlogic);
			groups.Add(Owner.Cm_timer);
			groups.Add(Owner.Cm_counter);
			groups.Add(Owner.Cm_compare);
			groups.Add(Owner.Cm_mathematic);
			groups.Add(Owner.Cm_register);
			InitializeComponent();
		}

		public ObservableCollection<command> Commands { get { return commands; } }
		public ObservableCollection<command_group> Groups { get { return groups; } }

		public override void updateTools() {
			foreach (command c in commands) c.updateTool();
			foreach (command_group g in groups) g.updateTool();
		}

		private void Command_Click(object sender, RoutedEventArgs e) {
			try {
				command c = ((FrameworkElement)e.OriginalSource).DataContext as command;
				// A click on a group's own element reaches the group itself, which is not run, and
				// the event stays unhandled.
				if (c == null || c is command_group) return;
				e.Handled = true;
				c.Click();
				updateTools();
			}
			catch (Exception ex) {
				// A failing command is shown to the user instead of leaving the handler.
				owner.Sim.DisplayException(ex);
			}
		}
	}
}
