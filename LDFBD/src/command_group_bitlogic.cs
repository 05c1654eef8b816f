/*
 * Command group subtype that only passes its Editor owner to the base.
 */
namespace plcsim.LDFBD
{
    public class command_group_bitlogic : command_group
    {
        public command_group_bitlogic(Editor Owner)
            : base(Owner)
        {
        }
    }
}
