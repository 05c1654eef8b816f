/*
 * Variable-input gate whose output is the sum of all bound inputs, accumulated as short.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
    public class gate_add : gate_variable_in_base
    {
        public gate_add(rung Owner, gate_type Type, Main M)
            : base(Owner, Type, M)
        {
        }

        protected override bool calc(List<short> values, out short Q)
        {
            // Starting at 0 makes a gate with no bound inputs output 0, and sums wrap, so 30000 +
            // 10000 gives -25536.
            Q = 0;
            foreach(short val in values)
                Q += val;
            return true;
        }
    }
}
