/*
 * Editor command that places a MUL gate using the creator registered under "MUL".
 */
using DrasaRia;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	public class cmd_mul : cmd_en_eno_base
	{
		readonly Main m;

		public cmd_mul ( Editor Owner, Main M ) : base ( Owner )
		{
			m = M;
		}

		public Main M
		{
			get
			{
				return m;
			}
		}

		protected override gate_en_eno_base create ( rung r )
		{
			// The gate goes on the owner's selected rung, and the cast relies on gate_mul_type
			// being that creator.
			return (gate_mul)m.LF.The_plugin.GetGateCreator("MUL").create(this.owner.SelectedRung);
		}
	}
}
