/*
 * Editor command that places an ADD gate by asking Main's LDFBD plugin for the creator registered
 * under "ADD".
 */
using DrasaRia;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	public class cmd_add : cmd_en_eno_base
	{
		readonly Main m;

		public cmd_add ( Editor Owner, Main M ) : base ( Owner )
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
			// The gate is built for the owner's selected rung, and the cast relies on
			// gate_add_type being that creator.
			return (gate_add)m.LF.The_plugin.GetGateCreator("ADD").create(this.owner.SelectedRung);
		}
	}
}
