using System;
using System.Linq;
using System.Windows;


namespace plcsim.LDFBD_TRIG {
  //***************************************************************************************************
  // Plugin classes
  //***************************************************************************************************


  public class Main:PLCsimPlugin, plcsim.LDFBD.ldfbd_edit_extension {


    // Private instance fields
    private plcsim.LDFBD.ldfbd_type lf;


    public Main( PLCsim Sim, DrasaRia.PLFile.plfile_load init ): base( Sim ) {
      // The search stops at the first language type that is an ldfbd_type; lf stays null if none
      // is loaded.
      foreach( lang_type L in Sim.Language_types )
        if( (lf=(L as plcsim.LDFBD.ldfbd_type))!=null ) break;
      // The editor host must already be registered, because the gate type and the menu entries
      // attach to it below.
      if( lf==null )  throw new Exception( "Plugin LDFBD_TRIG depends on plugin LDFBD" );
      lf.The_plugin.Edit_extensions.Add( this );
      lf.The_plugin.AddGateCreator( new gate_trig_type( this ) );
    } // End Main


    public plcsim.LDFBD.ldfbd_type LF { get { return lf; } }


    public void beginEdit( plcsim.LDFBD.Editor newEdit ) {
      // The resources are merged before the commands are added, so the menu items and the gate
      // visuals can find their templates.
      Sim.Wnd.MergeResourceDictionary( "/LDFBD_TRIG;component/resources.xaml" );
      newEdit.Cm_bitlogic.Items.Add( new cmd_trig( newEdit, this, gate_trig.trig_modes.rising_edge ) );
      newEdit.Cm_bitlogic.Items.Add( new cmd_trig( newEdit, this, gate_trig.trig_modes.falling_edge ) );
    } // End beginEdit


    public void endEdit( plcsim.LDFBD.Editor newEdit ) {
    } // End endEdit
  } // End class Main



  //***************************************************************************************************
  // The TRIG gate class
  //***************************************************************************************************


  public class gate_trig: plcsim.LDFBD.gate {


    public enum trig_modes {
      rising_edge, falling_edge
    }


    // Private instance fields
    private Main m;
    private trig_modes mode;
    private plcsim.LDFBD.pin_bool pin_in;
    private plcsim.LDFBD.pin_bool pin_Q;
    private trigLD ld;
    private bool selectedPinQLD;
    private bool selectedPinINLD;
    private bool statusLDin;
    private bool statusLDout;
    private double statusTE;


    public gate_trig( plcsim.LDFBD.rung Owner, plcsim.LDFBD.gate_type Type, Main M ): base( Owner, Type ) {
      // The gate starts in rising_edge, the enum default. The real mode comes later from load or
      // from cmd_trig.Click.
      m=M;
      this.Pin_in=new plcsim.LDFBD.pin_bool( this, plcsim.LDFBD.pin_base.direction.input );
      this.Pin_Q=new plcsim.LDFBD.pin_bool( this, plcsim.LDFBD.pin_base.direction.output );
      ld=new trigLD( this );
    } // End gate_trig


    public Main M { get { return m; } }


    public trig_modes Mode {
      get { return mode; }
      set { 
        if( mode!=value ) {
          mode=value;
          OnPropertyChanged( "Mode" );
        }
      }
    } // End Mode


    public override void save( DrasaRia.PLFile.plfile_save file ) {
      base.save( file );
      // The mode is written as its enum name, and load matches on that exact text, so renaming an
      // enum member breaks files that are already saved.
      file.writeId( mode.ToString() );
      file.writeId( "Q" );
      Pin_Q.save( file );
      file.writeId( "IN" );
      pin_in.save( file );
    } // End save


    public override bool load( string prop, DrasaRia.PLFile.plfile_load file ) {
      switch( prop ) {
        case "rising_edge": Mode=trig_modes.rising_edge; return true;
        case "falling_edge": Mode=trig_modes.falling_edge; return true;
        case "Q": Pin_Q.load( file ); return true;
        case "IN": pin_in.load( file ); return true;
      }
      // Keys not handled here go to the base gate, so the base class still reads the properties
      // that base.save writes.
      return base.load( prop, file );
    } // End load


    public plcsim.LDFBD.pin_bool Pin_in {
      get { return pin_in; }
      set { 
        if( pin_in!=value ) {
          pin_in=value;
          OnPropertyChanged( "Pin_in" );
          Owner.OnModified();
        }
      }
    } // End Pin_in


    public plcsim.LDFBD.pin_bool Pin_Q {
      get { return pin_Q; }
      set { 
        if( pin_Q!=value ) {
          pin_Q=value;
          OnPropertyChanged( "Pin_Q" );
          Owner.OnModified();
        }
      }
    } // End Pin_Q


    public override FrameworkElement LD { get { return ld; } }


    public bool SelectedPinQLD {
      get { return selectedPinQLD; }
      set { 
        if( selectedPinQLD!=value ) { 
          selectedPinQLD=value;
          OnPropertyChanged( "SelectedPinQLD" );
        }
      }
    } // End SelectedPinQLD


    public bool SelectedPinINLD {
      get { return selectedPinINLD; }
      set { 
        if( selectedPinINLD!=value ) { 
          selectedPinINLD=value;
          OnPropertyChanged( "SelectedPinINLD" );
        }
      }
    } // End SelectedPinINLD


    public override void clearSelection() {
      base.clearSelection();
      SelectedPinQLD=SelectedPinINLD=false;
    } // End clearSelection
    

    public bool StatusLDin {
      get { return statusLDin; }
      set { 
        if( statusLDin!=value ) {
          statusLDin=value;
          OnPropertyChanged( "StatusLDin" );
        }
      }
    } // End StatusLDin
    

    public bool StatusLDout {
      get { return statusLDout; }
      set { 
        if( statusLDout!=value ) {
          statusLDout=value;
          OnPropertyChanged( "StatusLDout" );
        }
      }
    } // End StatusLDout
    

    public double StatusTE {
      get { return statusTE; }
      set { 
        if( statusTE!=value ) {
          statusTE=value;
          OnPropertyChanged( "StatusTE" );
        }
      }
    } // End StatusTE
    

    public override void deleteLD() {
      deleteGateConnectLD( pin_in, Pin_Q );
    } // End deleteLD


    public override void setSelectionDragLD( FrameworkElement reference, double x1, double y1, double x2, double y2, plcsim.LDFBD.pin_base parent ) {
      if( ld.hitTest( reference, x1, y1, x2, y2 ) ) Owner.SelectedLD.Add( this );
      if( pin_in.Signal!=null && pin_in!=parent ) pin_in.Signal.setSelectionDragLD( reference, x1, y1, x2, y2, pin_in );
      if( Pin_Q.Signal!=null && Pin_Q!=parent ) Pin_Q.Signal.setSelectionDragLD( reference, x1, y1, x2, y2, Pin_Q );
    } // End setSelectionDragLD


    public override void simulate( object instData, plcsim.LDFBD.pin_base parent ) {
      // Simulate edges on input and set output accordingly
      int pos=0;
      // The layout of instData must match getInstData: own data first, then IN's data if IN is
      // connected and not the parent, then Q's data under the same rule. The pos++ steps here must
      // skip the same slots in the same order.
      gate_trig_inst_data id=(gate_trig_inst_data)((object[])instData)[pos++];
      bool curr_in;
      if( pin_in.Signal!=null ) {
        // The upstream chain is evaluated first, so the input value read below is current for this
        // scan. When IN is the pin the call came from, the caller has already set the signal and
        // no slot for it exists.
        if( pin_in!=parent ) pin_in.Signal.simulate( ((object[])instData)[pos++], pin_in );
        curr_in=((plcsim.LDFBD.signal_bool)pin_in.Signal).V;
      } else curr_in=true;
      bool curr_q;
      switch( mode ) {
        // Rising edge: Q is true for the one scan where IN is true and was false on the previous
        // scan; a steady high gives false after that first scan.
        case trig_modes.rising_edge: curr_q=curr_in && !id.last_in; break;
        // Falling edge: Q is true only on the scan where IN goes from true to false.
        case trig_modes.falling_edge: curr_q=id.last_in && !curr_in; break;
        default: throw new InvalidOperationException();
      }
      if( Pin_Q.Signal!=null ) { 
        ((plcsim.LDFBD.signal_bool)Pin_Q.Signal).V=curr_q;
        // The output signal is set before the downstream gates are simulated, so they read this
        // scan's value.
        if( Pin_Q!=parent ) Pin_Q.Signal.simulate( ((object[])instData)[pos++], Pin_Q );
      }
      // Both values are stored only after Q is computed, so the next scan compares against this
      // scan's input, and monitor can show the latest result.
      id.last_in=curr_in;
      id.last_q=curr_q;
      if( Owner.Owner.dispInstance ) {
        StatusLDin=curr_in;
        StatusLDout=curr_q;
      }
    } // End simulate


    public override void monitor( object instData, plcsim.LDFBD.pin_base parent ) {
      // Shows state of inputs and output
      int pos=0;
      // The values are the ones simulate stored on the last scan; the connected gates are
      // monitored in the slot order of simulate.
      gate_trig_inst_data id=(gate_trig_inst_data)((object[])instData)[pos++];
      if( pin_in.Signal!=null && pin_in!=parent ) pin_in.Signal.monitor( ((object[])instData)[pos++], pin_in );
      if( Pin_Q.Signal!=null ) {
        ((plcsim.LDFBD.signal_bool)Pin_Q.Signal).V=id.last_q;
        if( Pin_Q!=parent ) Pin_Q.Signal.monitor( ((object[])instData)[pos++], Pin_Q );
      }
      if( Owner.Owner.dispInstance ) {
        StatusLDin=id.last_in;
        StatusLDout=id.last_q;
      }
    } // End monitor


    public override object getInstData( plcsim.LDFBD.pin_base parent ) {
      // Create own instance data and create instance data from connected gate(s) except to parent pin
      int size=1;
      // The size and the fill order below must stay in step with the reads in simulate; a mismatch
      // would shift the slots so that casts there fail.
      if( pin_in!=parent && pin_in.Signal!=null ) size++;
      if( Pin_Q!=parent && Pin_Q.Signal!=null ) size++;
      object[] objs=new object[size];
      int pos=0;
      // Slot 0 always holds this gate's own edge memory; last_in starts false, so an input that is
      // already true on the first scan counts as a rising edge.
      objs[pos++]=new gate_trig_inst_data();
      if( pin_in!=parent && pin_in.Signal!=null ) objs[pos++]=pin_in.Signal.getInstData( pin_in );
      if( Pin_Q!=parent && Pin_Q.Signal!=null ) objs[pos++]=Pin_Q.Signal.getInstData( Pin_Q );
      return objs;
    } // End getInstData


    public override void stopSim( plcsim.LDFBD.pin_base parent ) {
      // Stop connected gates and reset displayed status
      if( pin_in!=parent && pin_in.Signal!=null ) pin_in.Signal.stopSim( pin_in );
      if( Pin_Q!=parent && Pin_Q.Signal!=null ) Pin_Q.Signal.stopSim( Pin_Q );
      // The displayed lamps are reset after the connected gates stop, so an idle diagram shows
      // both pins as off.
      StatusLDin=StatusLDout=false;
    } // End stopSim

  } // End gate_trig



  //***************************************************************************************************
  // The TRIG gate datatype
  //***************************************************************************************************

  
  public class gate_trig_inst_data {


    public bool last_in;
    public bool last_q;


    public gate_trig_inst_data() {
    } // End gate_trig_inst_data

  } // End gate_trig_inst_data



  //***************************************************************************************************
  // The TRIG gate type class
  //***************************************************************************************************


  public class gate_trig_type:plcsim.LDFBD.gate_type {


    public Main m;


    public gate_trig_type( Main M ): base( M.LF.The_plugin ) {
      m=M;
    } // End gate_trig_type


    public override plcsim.LDFBD.gate create( plcsim.LDFBD.rung Owner ) {
      return new gate_trig( Owner, this, m );
    } // End create


    public override string TypeId { get { return "TRIG"; } }

  } // End gate_trig_type
  

  //***************************************************************************************************
  // The TRIG gate commands classes
  //***************************************************************************************************


  public class cmd_trig:plcsim.LDFBD.command {


    enum mode {
      invalid, top, selpin
    }


    // Private instance fields
    private Main m;
    private gate_trig.trig_modes gateMode;
    private mode curr_m;


    public cmd_trig( plcsim.LDFBD.Editor Owner, Main M, gate_trig.trig_modes GateMode ): base( Owner ) {
      m=M;
      gateMode=GateMode;
    } // End cmd_trig


    public Main M { get { return m; } }

    public gate_trig.trig_modes GateMode { get { return gateMode; } }


    public override void Click() {
      // Create the new gate as top level gate
      gate_trig gate=(gate_trig)m.LF.The_plugin.GetGateCreator( "TRIG" ).create( owner.SelectedRung );
      gate.Mode=gateMode;
      switch( curr_m ) {
        case mode.top:
          owner.SelectedRung.Topgate=gate;
          break;
        case mode.selpin:
          // calcMode has already shown that the selected pin is a pin_bool with direction input or
          // output; the cast relies on that.
          plcsim.LDFBD.pin_bool pin=(plcsim.LDFBD.pin_bool)owner.SelectedRung.TheSelectedPin;
          switch( pin.Dir ) {
            case plcsim.LDFBD.pin_bool.direction.input:
              // Move input on selected pin to new gate if exists
              if( pin.Signal!=null ) {
                // An existing driver on the selected input is moved to the new gate's IN, so the
                // gate is inserted into the wire instead of replacing it.
                plcsim.LDFBD.pin_base connPin=pin.Signal.Src;
                if( connPin!=null ) {
                  connPin.disconnect();
                  gate.Pin_in.connect( connPin );
                }
              }
              // Connect top-level pin selected to new gate
              gate.Pin_Q.connect( pin );
              break;
            case plcsim.LDFBD.pin_base.direction.output:
              // Move outputs from selected pin to new gate if any exists
              if( pin.Signal!=null ) {
                // Only the first destination is moved, so other destinations of that output are
                // not carried over to the new gate's Q.
                plcsim.LDFBD.pin_base connPin=pin.Signal.Dst[0];
                pin.disconnect();
                gate.Pin_Q.connect( connPin );
              } else owner.SelectedRung.Topgate=gate;  // else become top-level
              // Connect top-level pin selected to new gate
              gate.Pin_in.connect( pin );
              break;
          } // End switch
          break;
      } // End switch
      // The new gate's Q pin is selected so that the next insertion chains after it.
      owner.SelectedRung.setSelectionLDpin( gate, gate.Pin_Q, "SelectedPinQLD", null );
      owner.SelectedRung.OnModified();
    } // End Click


    private mode calcMode() {
      if( owner.SelectedRung==null ) return mode.invalid;
      // An empty rung allows only placing the gate as the top gate; a pin does not need to be
      // selected.
      if( owner.SelectedRung.Topgate==null ) return mode.top;
      if( owner.SelectedRung.TheSelectedPin!=null ) {
        plcsim.LDFBD.pin_bool pin=owner.SelectedRung.TheSelectedPin as plcsim.LDFBD.pin_bool;
        if( pin!=null ) {
          if( pin.Dir==plcsim.LDFBD.pin_bool.direction.input || pin.Dir==plcsim.LDFBD.pin_bool.direction.output ) return mode.selpin;
        }
      }
      return mode.invalid;
    } // End calcMode


    public override void updateTool() {
      // The mode is cached here and used by Click, so Click relies on updateTool having run for
      // the current selection.
      Enable=(curr_m=calcMode())!=mode.invalid;
    } // End updateTool

  } // End cmd_trig

} // End namespace
