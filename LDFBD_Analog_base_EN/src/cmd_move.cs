/*
 * Editor command that places a MOVE gate using the creator registered under "MOVE".
 */
using DrasaRia;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	public class cmd_move : cmd_en_eno_base
	{
		readonly Main m;

		public cmd_move ( Editor Owner, Main M ) : base ( Owner )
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
			// The gate goes on the owner's selected rung, and the cast relies on gate_move_type
			// being that creator.
			return (gate_move)m.LF.The_plugin.GetGateCreator("MOVE").create(this.owner.SelectedRung);
		}
	}
}
