using plcsim.LDFBD;

namespace plcsim.LDFBD_Compare
{
	public class gate_compare_type : gate_type
	{
		/// <summary>
		/// The plugin passed to every gate this type creates.
		/// </summary>
		public Main m;

		public gate_compare_type(Main M) : base(M.LF.The_plugin) { m=M; }
		public override gate create(rung Owner) { return new gate_compare(Owner,this,m); }
		/// <summary>
		/// The id under which cmd_compare looks up this creator.
		/// </summary>
		public override string TypeId { get { return "Compare"; } }
	}
}
