/*
 * Adds an output gate whose IL is its source gate's text followed by one output line for each
 * output gate driven by the same signal.
 */
using System.Text;
using DrasaRia.PLFile;

namespace plcsim.LDFBD_Mitsubishi {
  public class OutGate_bool:LDFBD.OutGate_bool {
    public OutGate_bool(plcsim.LDFBD.rung Owner,plcsim.LDFBD.gate_type Type):base(Owner,Type) {
    }
    public override string getIL() {
      // With no signal, a '?? ??' placeholder stands in for the input, then this gate's own line:
      // RST/SET when SetReset, else OUTI/OUT.
      if(Pin.Signal==null)
        return "?? ??\n"+(SetReset?(Inverted?"RST ":"SET "):(Inverted?"OUTI ":"OUT "))+(IO==null?"??":IO.Name);

      StringBuilder SB=new StringBuilder();
      if(Pin.Signal.Src!=null)
        SB.Append(Pin.Signal.Src.Owner.getIL());
      else
        SB.Append("?? ??");
      // Each OutGate_bool among the signal's destinations gets one output line under a single copy
      // of the source text.
      foreach(plcsim.LDFBD.pin_base P in Pin.Signal.Dst) if(P.Owner is OutGate_bool) {
        SB.Append('\n');
        SB.Append((((OutGate_bool)P.Owner).SetReset?(((OutGate_bool)P.Owner).Inverted?"RST ":"SET "):(((OutGate_bool)P.Owner).Inverted?"OUTI ":"OUT "))
                  +(((OutGate_bool)P.Owner).IO==null?"??":((OutGate_bool)P.Owner).IO.Name));
      }
      return SB.ToString();
    }
  }
  public class OutGate_bool_type:plcsim.LDFBD.OutGate_bool_type {
    public OutGate_bool_type(Main M):base(M.LF.The_plugin) {
    }
    public override plcsim.LDFBD.gate create(plcsim.LDFBD.rung Owner) { return new OutGate_bool(Owner,this); }
  }
}
