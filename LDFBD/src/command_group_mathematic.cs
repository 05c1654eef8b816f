/*
 * Command group subtype whose only code passes the Editor owner along.
 */
namespace plcsim.LDFBD
{
    public class command_group_mathematic : command_group
    {
        public command_group_mathematic(Editor Owner)
            : base(Owner)
        {
        }
    }
}
