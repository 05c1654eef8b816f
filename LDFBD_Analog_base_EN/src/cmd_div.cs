/*
 * Editor command that places a DIV gate using the creator Main's LDFBD plugin holds under "DIV".
 */
using DrasaRia;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	public class cmd_div : cmd_en_eno_base
	{
		readonly Main m;

		public cmd_div( Editor Owner, Main M ): base ( Owner )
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
			// The gate goes on the owner's selected rung, and the cast relies on gate_div_type
			// being that creator.
			return (gate_div)m.LF.The_plugin.GetGateCreator("DIV").create(this.owner.SelectedRung);
		}
	}
}
