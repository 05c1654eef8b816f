using System.Windows;
using DrasaRia;
using DrasaRia.PLFile;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
	/// <summary>
	/// Factory for word AND. cmd_and_word looks it up by "AND_W", not by the displayed name "AND",
	/// so those strings must match.
	/// </summary>
	public class gate_and_word_type : gate_type
	{
		public Main m;

        public gate_and_word_type(Main M)
            : base(M.LF.The_plugin)
        {
            m = M;
        }

        /// <summary>
        /// This function creates a new instance of the gate to be placed on a rung.
        /// </summary>
        /// <param name="Owner">The rung that will own the new gate.</param>
		public override gate create( rung Owner )
		{
			return new gate_and_word( Owner, this, m );
		}

        /// <summary>
        /// Each gate type has an IEC name to be stored in the PLF file. 
        /// </summary>
        public override string TypeId
        {
            get { return "AND_W"; }
        }
    }
}
