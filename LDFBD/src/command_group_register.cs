/*
 * Command group subtype; it only hands the Editor owner to the base.
 */
namespace plcsim.LDFBD
{
    public class command_group_register : command_group
    {
        public command_group_register(Editor Owner)
            : base(Owner)
        {
        }
    }
}
