/*
 * Finds the LDFBD language type among the simulator's languages and registers this plugin's four
 * gate types with its plugin object.
 */
namespace plcsim.LDFBD_Mitsubishi {
  public class Main:PLCsimPlugin {
    private plcsim.LDFBD.ldfbd_type lf;
    public Main(PLCsim Sim,DrasaRia.PLFile.plfile_load init):base(Sim) {
      foreach(lang_type L in Sim.Language_types)
        if((lf=L as plcsim.LDFBD.ldfbd_type)!=null)
          break;
      if(lf==null)
        throw(new System.Exception("Plugin LDFBD_Mitsubishi depends on plugin LDFBD"));

      // Each gate type reads LF in its constructor, so lf must be set before these calls.
      lf.The_plugin.AddGateCreator(new InGate_bool_type(this));
      lf.The_plugin.AddGateCreator(new OutGate_bool_type(this));
      lf.The_plugin.AddGateCreator(new logic_and_type(this));
      lf.The_plugin.AddGateCreator(new logic_or_type(this));
    }
    public plcsim.LDFBD.ldfbd_type LF { get { return lf; } }
  }
}
