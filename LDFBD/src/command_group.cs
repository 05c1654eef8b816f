/*
 * Command that holds other commands: Click does nothing, it is enabled only while it has items,
 * and updating its tool state also updates each child in turn.
 */
using System.Collections.ObjectModel;

namespace plcsim.LDFBD
{
    /// <summary>
    /// Represents a group of commands in the LD/FBD editor
    /// </summary>
    public class command_group : command
    {
        private ObservableCollection<command> items = new ObservableCollection<command>();

        public command_group(Editor Owner)
            : base(Owner)
        {
        }

        public override void Click()
        {
        }

        public override void updateTool()
        {
            Enable = items.Count > 0;

            foreach (command c in items)
                c.updateTool();
        }

        public ObservableCollection<command> Items
        {
            get { return items; }
        }
    }
}
