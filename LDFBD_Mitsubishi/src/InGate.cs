/*
 * Adds an input gate that renders itself as one load line of instruction-list text, LDI when
 * inverted or LD otherwise, and a gate type that creates it for a rung.
 */
using System.Text;
using DrasaRia.PLFile;

namespace plcsim.LDFBD_Mitsubishi {
  public class InGate_bool:plcsim.LDFBD.InGate_bool {
    public InGate_bool(plcsim.LDFBD.rung Owner,plcsim.LDFBD.gate_type Type):base(Owner,Type) {
    }
    public override string getIL() {
      StringBuilder SB=new StringBuilder();
      SB.Append(Inverted?"LDI ":"LD ");
      SB.Append(IO==null?"??":IO.Name);
      // With no signal on its pin, a '?? ??' placeholder line follows the load line.
      if(Pin.Signal==null)
        SB.Append("\n?? ??");
      return SB.ToString();
    }
  }

  public class InGate_bool_type:plcsim.LDFBD.InGate_bool_type {
    public InGate_bool_type(Main M):base(M.LF.The_plugin) {
    }
    public override plcsim.LDFBD.gate create(plcsim.LDFBD.rung Owner) { return new InGate_bool(Owner,this); }

  }
}
