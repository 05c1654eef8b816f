/*
 * Menu command that inserts a comparison contact with its fixed mode, built through the creator
 * registered under the "Compare" type id.
 */
using plcsim.LDFBD;

namespace plcsim.LDFBD_Compare
{
	public class cmd_compare : cmd_newcontact_base
	{
		private readonly gate_compare.compare_modes mode;
		private readonly Main m;

		public gate_compare.compare_modes Mode { get { return mode; } }

		public cmd_compare(Editor Owner,Main M,gate_compare.compare_modes Mode) : base(Owner)
		{
			m=M;
			mode=Mode;
		}

		public Main M { get { return m; } }

		protected override gate create(rung r)
		{
			// The creator makes a gate with the default mode, so the mode is set afterwards.
			gate_compare gt=(gate_compare)m.LF.The_plugin.GetGateCreator("Compare").create(owner.SelectedRung);
			gt.Mode=mode;
			return gt;
		}
	}
}
