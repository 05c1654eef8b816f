/*
 * Variable-input gate whose output is the bitwise OR of all bound inputs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
    public class gate_or_word : gate_variable_in_base
    {
        public gate_or_word(rung Owner, gate_type Type, Main M)
            : base(Owner, Type, M)
        {
        }

        protected override bool calc(List<short> values, out short Q)
        {
            // 0 is the identity for OR, so a gate with no bound inputs outputs 0; for example,
            // 0x0F00 | 0x00F0 gives 0x0FF0.
            Q = 0;
            foreach (short val in values)
                Q |= val;
            return true;
        }

        public override string Name
        {
            get
            {
                // Shown as "OR" although the stored TypeId is "OR_W".
                return "OR";
            }
        }
    }
}
