/*
 * Mirrors the DI16 type class for HWC_DO16: the two create overloads build a module in the given
 * slot, either new or from a loaded file.
 */
using DrasaRia.PLFile;

namespace plcsim.HWC_DIO
{
    public class HWC_DO16_type : HWC_DIO16_type
    {
        public HWC_DO16_type(PLCsim sim, Main plugin)
            : base(sim, plugin)
        {
        }

        public override HWmodule create(HWslot Slot)
        {
            return new HWC_DO16(this, Slot);
        }

        /// <summary>
        /// The loader f goes on to the HWC_DO16 constructor without change; this type only chooses
        /// which module class to build.
        /// </summary>
        public override HWmodule create(HWslot Slot, plfile_load f)
        {
            return new HWC_DO16(this, Slot, f);
        }

        /// <summary>
        /// As in the DI16 type, the identifier and display name are one string, "DO16".
        /// </summary>
        public override string TypeId { get { return "DO16"; } }
        public override string DisplayName { get { return "DO16"; } }
    }
}
