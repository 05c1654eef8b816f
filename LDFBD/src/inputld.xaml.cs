/*
 * Shows a boolean input gate of a ladder rung as a WPF control and turns mouse clicks into edits
 * of that gate. While the simulation is stopped, a double-click toggles the gate's inversion, and
 * Ctrl-click adds or removes it from the multi-selection. Clicks on the input and output pins set
 * the owner's pin selection. IOgate_bool is the shared base for boolean I/O gates. It holds the IO
 * binding, pin and flags, keeps itself in the bound IO's reference list, and reports changes to
 * its rung and through OnPropertyChanged. It also writes and reads these values as tagged file
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;


namespace plcsim.LDFBD {
	/// <summary>
	/// Interaction logic for inputld.xaml
	/// </summary>
  public partial class inputLD:UserControl, INotifyPropertyChanged {
    /// <summary>
    /// Set only by the constructor that takes a gate; the click handlers read and change this gate.
    /// </summary>
    InGate_bool owner;

    public event PropertyChangedEventHandler	PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    { 
      PropertyChangedEventHandler handler= this.PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }


    public inputLD() {
			this.InitializeComponent();
      }

    public inputLD(InGate_bool Owner) {
        owner = Owner;
        this.InitializeComponent();
        }

    public InGate_bool Owner {
      get { return owner; }
      }

    /// <summary>
    /// Maps the top-left and bottom-right corners of contactArea into reference coordinates and
    /// tests for overlap, edges included. This expects x1 &lt;= x2 and y1 &lt;= y2. Example: with
    /// the area at X 10..30, x1=25 and x2=40 overlap because 10 &lt;= 40 and 30 &gt;= 25.
    /// </summary>
    public bool hitTest(FrameworkElement reference,double x1,double y1,double x2,double y2) {
      GeneralTransform areaToReference= contactArea.TransformToAncestor(reference);
      Point a= areaToReference.Transform(new Point(0.0,0.0));
      Point b= areaToReference.Transform(new Point(contactArea.ActualWidth,contactArea.ActualHeight));
      return a.X <= x2 && b.X >= x1 && a.Y <= y2 && b.Y >= y1;
      }

    private void Canvas_MouseLeftButtonDown(object sender,MouseButtonEventArgs e)
      {
      try
        {
        // Edits are allowed only when the simulation is stopped; in any other mode the click is
        // ignored.
        if (owner.Sim.Run == plcsim.PLCsim.runModes.stop)
          {
          if (e.ClickCount > 1)
            Owner.Inverted= !Owner.Inverted;
          else if ( Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
            {
            // Any pin selection is cleared first, so the gate and pin selections never mix.
            if (owner.Owner.SelectedLDpin)
              owner.Owner.clearSelectionLD();

            // The SelectedGateLD flag and the SelectedLD list are changed together so they stay in
            // step.
            if (owner.SelectedGateLD)
              {
              owner.SelectedGateLD= false;
              owner.Owner.SelectedLD.Remove(owner);
              }
            else
              {
              owner.SelectedGateLD= true;
              owner.Owner.SelectedLD.Add(owner);
              }
            // Only the Ctrl path marks the event handled.
            e.Handled= true;
            }
          else if (owner.SelectedGateLD)
            owner.Owner.clearSelectionLD();
          else
            owner.Owner.setSelectionLDgate(owner);
          }
        }
      catch (Exception _e)
        {
        owner.Sim.DisplayException(_e);
        }
      }

    private void PinI_Click(object sender, MouseButtonEventArgs e)
      {

      try
        {
        if (owner.SelectedPinILD)
          owner.Owner.clearSelectionLD();
        else
          owner.Owner.setSelectionLDpin(owner, null, "SelectedPinILD", null);
        }
      catch (Exception _e)
        {
        owner.Sim.DisplayException(_e);
        }
      }

    private void PinO_Click(object sender, MouseButtonEventArgs e)
      {
      try
        {
        if (owner.SelectedPinOLD) {
          owner.Owner.clearSelectionLD();
          }
        else {
          // If the output signal's first destination belongs to a logic gate, the pin is kept only
          // when that gate is a logic_and and this signal feeds its last source. In that case the
          // selection moves to the AND's output, unless that output feeds another logic gate. A
          // null pin can be passed on.
          pin_bool pin= owner.Pin;
          if (pin != null && pin.Signal != null) {
            var lx= pin.Signal.Dst[0].Owner as logic;
            if (lx != null) {
              if (lx.Src[lx.Src.Count - 1] != pin.Signal.Dst[0] ||
                 !(lx is logic_and)) {
                pin= null;
                }
              else {
                pin= lx.Dst;
                if (pin.Signal != null && pin.Signal.Dst[0].Owner is logic) pin= null;
                }
              }
            }

          owner.Owner.setSelectionLDpin(owner,pin,"SelectedPinOLD",null);
          }
        }
      catch (Exception _e)
        {
        owner.Sim.DisplayException(_e);
        }
      }
		}


	public abstract class
  IOgate_bool:gate, IO_reference
		{
    IO_bool			io= null;
    pin_bool	  pin= null;
		bool				inverted= false;
    bool        setreset= false;


		public IOgate_bool(rung Owner,gate_type Type):base(Owner,Type)
			{
			} 

		public IO_bool IO {
			get { return io; }
      set
        {
        // The old IO drops this reference and the text is cleared before the new IO is registered.
        // Only OutGate_bool shows the IO name.
        if (io != value)
          {
          if (io != null) {
            io.References.Remove(this);
            OutputText = "";
          }
          io= value;
          if (io != null) {
            io.References.Add(this);
            if (this is OutGate_bool)
              OutputText = io.Name;
            }
          OnPropertyChanged("IO");
          Owner.OnModified();
          }
        }
      }

		public pin_bool Pin {
			get { return pin; }
      set
        {
        // Unlike the other setters, a pin change does not call Owner.OnModified.
        if(pin!=value)
          {
          pin= value;
          OnPropertyChanged("Pin");
          }
        }
      }

		public bool Inverted {
			get { return inverted; }
      set
        {
        if (inverted != value)
          {
          inverted= value;
          OnPropertyChanged("Inverted");
          Owner.OnModified();
          }
        }
      }

		public bool SetReset {
			get { return setreset; }
      set
        {
        if (setreset != value)
          {
          setreset= value;
          OnPropertyChanged("SetReset");
          Owner.OnModified();
          }
        }
			}

    #region save and parse
    /// <summary>
    /// The pin is always written; io is written only when bound, and the flags only when true. On
    /// load, each flag therefore becomes true only if its tag is present.
    /// </summary>
    public override void save(DrasaRia.PLFile.plfile_save file)
      {
      base.save(file);

      file.writeId("pin");
      pin.save(file);

      if (io != null) {
        file.writeId("io");
        io.saveRef(file);
        }
      if (inverted)
        file.writeId("inverted");
      if (setreset)
        file.writeId("SR");
      }

    public override bool load(string prop, DrasaRia.PLFile.plfile_load file)
      {
      switch (prop)
        {
        case "pin": 
          pin.load(file);
          return true;
        case "io":
          // The value is assigned through the IO property, so the gate is added to the loaded IO's
          // reference list.
          IO= (IO_bool) Sim.getIO(Sim.Type_bool, file, Owner.Owner.ProgramBlock.LocalVariables);
          return true;
        case "inverted":
          Inverted = true;
          return true;
        case "SR":
          SetReset = true;
          return true;
        }

      return base.load(prop, file);
      }


    public override void parseRung(pin_base p,gate.parseRungCallback fIn,gate.parseRungCallback fOut,object data)
      {
      // The base parse starts from this gate's own pin, and parseRungOut then continues from that
      // pin together with p.
      base.parseRung(pin,fIn,fOut,data);
      parseRungOut(pin,p,fIn,fOut,data);
      }
    #endregion

    #region IO_reference Members

    /// <summary>
    /// The binding is cleared through the setter, which also removes this gate from the IO's
    /// references.
    /// </summary>
    public void IO_deleted(IO instance)
      {
      if (instance == io) 
        IO = null;
      }

    public void IO_notify(IO instance, Reference_Reason reason)
      {
      // Only a description change on the bound IO matters here: outputs refresh their shown name
      // and the rung is marked modified.
      if (instance == io && reason == Reference_Reason.changeDescription) {
        if (this is OutGate_bool)
          OutputText = io.Name;
        Owner.OnModified();
        }
      }

    #endregion
    }
}
