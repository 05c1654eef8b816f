/*
 * Declares a gate with one bool pin and two pin selection flags.
 */
namespace plcsim.LDFBD
{
    public interface contactGate_bool
    {
        pin_bool Pin { get; set; }
        bool SelectedPinILD { get; set; }
        bool SelectedPinOLD { get; set; }
    }
}
