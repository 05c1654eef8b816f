/*
 * Editor command that places a word AND gate using the creator registered under "AND_W".
 */
using DrasaRia;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	public class cmd_and_word : cmd_en_eno_base
	{
		readonly Main m;

		public cmd_and_word ( Editor Owner, Main M ) : base ( Owner )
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
			// The gate goes on the owner's selected rung, and the cast relies on
			// gate_and_word_type being that creator.
			return (gate_and_word)m.LF.The_plugin.GetGateCreator("AND_W").create(this.owner.SelectedRung);
		}
	}
}
