/*
 * Command group subtype adding nothing beyond handing its Editor owner on.
 */
namespace plcsim.LDFBD
{
    public class command_group_counter : command_group
    {
        public command_group_counter(Editor Owner)
            : base(Owner)
        {
        }
    }
}
