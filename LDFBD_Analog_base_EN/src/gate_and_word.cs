/*
 * Variable-input gate whose output is the bitwise AND of all bound inputs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
    public class gate_and_word : gate_variable_in_base
    {
        public gate_and_word(rung Owner, gate_type Type, Main M)
            : base(Owner, Type, M)
        {
        }

        protected override bool calc(List<short> values, out short Q)
        {
            // -1 has all 16 bits set, so it is the identity for AND and a gate with no bound
            // inputs outputs -1; for example, 0x0F0F & 0x00FF gives 0x000F.
            Q = -1;
            foreach(short val in values)
                Q &= val;
            return true;
        }

        public override string Name
        {
            get
            {
                // Shown as "AND" although the stored TypeId is "AND_W".
                return "AND";
            }
        }
    }
}
