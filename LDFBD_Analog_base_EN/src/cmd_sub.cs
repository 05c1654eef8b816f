/*
 * Editor command that places a SUB gate using the creator registered under "SUB".
 */
using DrasaRia;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	public class cmd_sub : cmd_en_eno_base
	{
		readonly Main m;

		public cmd_sub ( Editor Owner, Main M ) : base ( Owner )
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
			// The gate goes on the owner's selected rung, and the cast relies on gate_sub_type
			// being that creator.
			return (gate_sub)m.LF.The_plugin.GetGateCreator("SUB").create(this.owner.SelectedRung);
		}
	}
}
