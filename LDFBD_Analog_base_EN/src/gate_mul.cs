/*
 * Variable-input gate whose output is the product of all bound inputs, accumulated as short.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
    public class gate_mul : gate_variable_in_base
    {
        public gate_mul(rung Owner, gate_type Type, Main M)
            : base(Owner, Type, M)
        {
        }

        protected override bool calc(List<short> values, out short Q)
        {
            // Starting at 1 makes a gate with no bound inputs output 1, and products wrap, so 200
            // * 200 = 40000 becomes -25536.
            Q = 1;
            foreach (short val in values)
                Q *= val;
            return true;
        }
    }
}
