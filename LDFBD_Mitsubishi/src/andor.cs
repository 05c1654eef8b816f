/*
 * Adds AND and OR gates whose IL is built from their connected inputs in order: the first input's
 * text loads, and each later input is combined with it by a follow-up instruction.
 */
using System.Text;
using DrasaRia.PLFile;

namespace plcsim.LDFBD_Mitsubishi {
  public class logic_and:plcsim.LDFBD.logic_and {
    public logic_and(plcsim.LDFBD.rung Owner,plcsim.LDFBD.gate_type Type):base(Owner,Type) {
    }
    public override string getIL() {
      StringBuilder SB=new StringBuilder();
      // Inputs with no signal or no source gate are skipped. An empty builder marks the first
      // connected input, whose source text is appended whole.
      foreach(plcsim.LDFBD.pin_bool P in Src)
        if(P.Signal!=null&&P.Signal.Src!=null) 
          if(SB.Length>0) {
            SB.Append('\n');
            // A direct input gate folds into one line, ANI if inverted or AND otherwise, instead
            // of starting a new block.
            if(P.Signal.Src.Owner is InGate_bool)
              SB.Append((((InGate_bool)P.Signal.Src.Owner).Inverted?"ANI ":"AND ")+(((InGate_bool)P.Signal.Src.Owner).IO==null?"??":((InGate_bool)P.Signal.Src.Owner).IO.Name));
            else {
              // Any other source emits its full text as a separate block, and ANB then combines
              // that block with what came before.
              SB.Append(P.Signal.Src.Owner.getIL());
              SB.Append("\nANB");
            }
          }
          else
            SB.Append(P.Signal.Src.Owner.getIL());
      // With no signal on the output, a '?? ??' placeholder line is added.
      if(Dst.Signal==null)
        SB.Append("\n?? ??");
      return SB.ToString();
    }
  }
  public class logic_and_type:plcsim.LDFBD.logic_and_type {
    public logic_and_type(Main M):base(M.LF.The_plugin) {
    }
    public override plcsim.LDFBD.gate create(plcsim.LDFBD.rung Owner) { return new logic_and(Owner,this); }
  }

  public class logic_or:plcsim.LDFBD.logic_or {
    public logic_or(plcsim.LDFBD.rung Owner,plcsim.LDFBD.gate_type Type):base(Owner,Type) {
    }
    public override string getIL() {
      StringBuilder SB=new StringBuilder();
      foreach(plcsim.LDFBD.pin_bool P in Src)
        if(P.Signal!=null&&P.Signal.Src!=null)
          if(SB.Length>0) {
            SB.Append('\n');
            // Works like logic_and, using ORI/OR for direct input gates and ORB to merge other
            // sources.
            if(P.Signal.Src.Owner is InGate_bool)
              SB.Append((((InGate_bool)P.Signal.Src.Owner).Inverted?"ORI ":"OR ")+(((InGate_bool)P.Signal.Src.Owner).IO==null?"??":((InGate_bool)P.Signal.Src.Owner).IO.Name));
            else {
              SB.Append(P.Signal.Src.Owner.getIL());
              SB.Append("\nORB");
            }
          }
          else
            SB.Append(P.Signal.Src.Owner.getIL());
      if(Dst.Signal==null)
        SB.Append("\n?? ??");
      return SB.ToString();
    }
  }
  public class logic_or_type:plcsim.LDFBD.logic_or_type {
    public logic_or_type(Main M):base(M.LF.The_plugin) {
    }
    public override plcsim.LDFBD.gate create(plcsim.LDFBD.rung Owner) { return new logic_or(Owner,this); }
  }
}
