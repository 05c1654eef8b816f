/*
 * Command group subtype that adds no behavior beyond forwarding its Editor owner.
 */
namespace plcsim.LDFBD
{
    public class command_group_timer : command_group
    {
        public command_group_timer(Editor Owner)
            : base(Owner)
        {
        }
    }
}
