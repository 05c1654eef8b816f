/*
 * Command group subtype; its constructor just forwards the Editor owner upward.
 */
namespace plcsim.LDFBD
{
    public class command_group_compare : command_group
    {
        public command_group_compare(Editor Owner)
            : base(Owner)
        {
        }
    }
}
