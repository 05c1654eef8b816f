/*
 * Two-input gate computing IN1 minus IN2.
 */
using System;
using System.Windows;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	public class gate_sub : gate_two_in_base
	{
		public gate_sub(rung Owner, gate_type Type, Main M) : base(Owner, Type, M)
		{
		}

        protected override bool calc(short IN1, short IN2, out short Q)
        {
            // The subtraction runs in int and is then cast, so -32768 - 1 wraps to 32767.
            Q = (short)(IN1 - IN2);
            return true;
        }
    }
}
