/*
 * Editor command that places a word OR gate using the creator registered under "OR_W".
 */
using DrasaRia;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	public class cmd_or_word : cmd_en_eno_base
	{
		readonly Main m;

		public cmd_or_word ( Editor Owner, Main M ) : base ( Owner )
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
			// The gate goes on the owner's selected rung, and the cast relies on gate_or_word_type
			// being that creator.
			return (gate_or_word)m.LF.The_plugin.GetGateCreator("OR_W").create(this.owner.SelectedRung);
		}
	}
}
