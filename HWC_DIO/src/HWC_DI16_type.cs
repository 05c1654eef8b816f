/*
 * Describes one hardware module kind to the simulator: each create overload builds an HWC_DI16 in
 * the given slot, either as a new module or from the loader f.
 */
using DrasaRia.PLFile;

namespace plcsim.HWC_DIO
{
    public class HWC_DI16_type : HWC_DIO16_type
    {
        public HWC_DI16_type(PLCsim sim, Main plugin)
            : base(sim, plugin)
        {
        }

        public override HWmodule create(HWslot Slot)
        {
            return new HWC_DI16(this, Slot);
        }

        public override HWmodule create(HWslot Slot, plfile_load f)
        {
            return new HWC_DI16(this, Slot, f);
        }

        /// <summary>
        /// TypeId and DisplayName both return the same string, "DI16", so the identifier and the
        /// shown name match.
        /// </summary>
        public override string TypeId { get { return "DI16"; } }
        public override string DisplayName { get { return "DI16"; } }
    }
}
