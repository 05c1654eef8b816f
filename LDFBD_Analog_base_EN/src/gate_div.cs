/*
 * Two-input gate that divides IN1 by IN2 using integer division truncated toward zero, so 7 / -2
 * gives -3.
 */
using System;
using System.Windows;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	public class gate_div : gate_two_in_base
	{
		public gate_div(rung Owner, gate_type Type, Main M) : base(Owner, Type, M)
		{
		}

        protected override bool calc(short IN1, short IN2, out short Q)
        {
            // A zero divisor sets Q to 0 and returns false, so the base leaves the output
            // unchanged and the block reports failure.
            if (IN2 != 0)
            {
                Q = (short)(IN1 / IN2);
                return true;
            }
            else
            {
                Q = 0;
                return false;
            }
        }
    }
}
