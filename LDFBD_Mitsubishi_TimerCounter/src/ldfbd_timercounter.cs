/*
 * Adds Mitsubishi-style timers (T numbers) and counters (C numbers) to the LD/FBD language plugin.
 * Main finds that language at startup and registers gate creators, datatypes, an I/O generator and
 * editor commands with it. genIO turns names such as "T12" into shared IO_timer objects, creating
 * them on first use and keeping them in Main's dictionaries. gate_timer is the rung element: each
 * simulation step it adds elapsed time while its input is on and sets Q once the preset is
 * reached. It keeps that state in the IO_timer's instance data when it is bound to one, so every
 * gate naming the same timer shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DrasaRia;
using DrasaRia.PLFile;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.ComponentModel;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Mitsubishi_TimerCounter {
  /// <summary>
  /// Plugin entry point that wires the timer and counter types into the LD/FBD language and holds
  /// the physical timer and counter tables.
  /// </summary>
  public class Main : PLCsimPlugin, ldfbd_edit_extension {

    private ldfbd_type lf;
    public ldfbd_type LF { get { return this.lf; } }
    /// <summary>
    /// Physical timers and counters keyed by their decimal number. genIO fills these lazily and
    /// clears them when the simulation stops.
    /// </summary>
    internal Dictionary<uint, IO_timer> io_timer = new Dictionary<uint, IO_timer>();
    internal Dictionary<uint, IO_counter> io_counter = new Dictionary<uint, IO_counter>();

    /// <summary>
    /// Takes the first loaded language that is an ldfbd_type and throws if there is none, so this
    /// plugin must load after LDFBD. The type_timer and type_counter fields are assigned inside the
    /// Add calls, before genIO is registered, so genIO can read them when it resolves names.
    /// </summary>
    public Main(plcsim.PLCsim Sim, plfile_load init) : base(Sim) {
      this.lng = new LngInfo(Sim, "LDFBD_Mitsubishi_TimerCounter.Res", typeof(Main).Assembly);
      Trace.WriteLine("plcsim.LDFBD_Mitsubishi_TimerCounter.Main.Main(string) called");

      foreach (var lang in Sim.Language_types) {
        if ((this.lf = lang as ldfbd_type) != null) break;
      }
      if (this.lf == null) {
        throw new Exception("Plugin LDFBD_Mitsubishi_TimerCounter depends on plugin LDFBD");
      }

      this.lf.The_plugin.Edit_extensions.Add(this);

      this.lf.The_plugin.AddGateCreator(new gate_timer_type(this));
      this.lf.The_plugin.AddGateCreator(new gate_counter_type(this));
      Sim.Datatypes.Add(this.type_timer = new datatype_timer(this));
      Sim.Datatypes.Add(this.type_counter = new datatype_counter(this));
      Sim.IO_generator.Add(new genIO(this));
    }

    private cmd_ton c_ton;
    private cmd_cnt c_cnt;
    private datatype_timer type_timer;
    public datatype_timer Type_timer { get { return (this.type_timer); } }
    private datatype_counter type_counter;
    public datatype_counter Type_counter { get { return (this.type_counter); } }

    /// <summary>
    /// Runs for each new editor: merges the plugin's XAML resources and adds the timer and counter
    /// commands to that editor's menus.
    /// </summary>
    public void beginEdit(Editor newEdit) {
      this.Sim.Wnd.MergeResourceDictionary("/LDFBD_Mitsubishi_TimerCounter;component/resources.xaml");
      newEdit.Cm_timer.Items.Add(c_ton = new cmd_ton(newEdit, this));
      newEdit.Cm_counter.Items.Add(c_cnt = new cmd_cnt(newEdit, this));
    }
    public void endEdit(Editor newEdit) {
      this.c_ton = null;
    }

  }

  /// <summary>
  /// Maps T/C names and timer/counter data areas to physical IO objects held in Main's
  /// dictionaries.
  /// </summary>
  public class genIO : physicalIOgenerator {
    private Main m;
    public genIO(Main M)
      : base(M.Sim) {
      this.m = M;
    }
    /// <summary>
    /// Accepts 2 to 7 characters: T, t, C or c followed only by decimal digits. "T0" and "c123456"
    /// pass; "T", "TX1" and "T1234567" do not.
    /// </summary>
    public override bool reservedName(string name) {
      if (name.Length < 2 || name.Length > 7) return false;
      if ("TtCc".Contains(name[0])) {
        for (int i = 1; i < name.Length; i++) {
          if (!"0123456789".Contains(name[i])) return false;
        }
        return true;
      }
      return false;
    }
    /// <summary>
    /// Parses the digits after the prefix as decimal, for example "T105" gives 105. reservedName
    /// limits this to six digits, so the result stays well inside uint range.
    /// </summary>
    private uint ioNrDec(string name) {
      uint nr = 0;
      for (int i = 1; i < name.Length; i++) {
        nr = nr * 10 + (uint)(name[i] - '0');
      }
      return (nr);
    }
    /// <summary>
    /// Timer names go to the timer area and counter names to the counter area. The result is the
    /// main IO of the matching datatype.
    /// </summary>
    public override IO getIO(string name) {
      if (!reservedName(name)) return (null);
      switch (name[0]) {
        case 'T':
        case 't':
          return (this.getIO(m.Type_timer, dataArea.PLC_Timer_M, ioNrDec(name)));
        case 'C':
        case 'c':
          return (this.getIO(m.Type_counter, dataArea.PLC_Counter_, ioNrDec(name)));
      }
      return (null);
    }

    /// <summary>
    /// Creates the IO on first request, named "T{nr}" or "C{nr}", and reuses it after that. If
    /// another datatype is asked for, such as bool, it returns that IO's alternate view, which for
    /// a timer is its Q bit.
    /// </summary>
    public override IO getIO(datatype type, dataArea area, uint nr) {
      switch (area) {
        case dataArea.PLC_Timer_M:
          if (!m.io_timer.ContainsKey(nr)) {
            m.io_timer.Add(nr, new IO_timer(m.Type_timer, String.Format("T{0}", nr), area, nr));
          }
          if (type == m.Type_timer) return (m.io_timer[nr]);
          return (m.io_timer[nr].getAlternateIO(type));
        case dataArea.PLC_Counter_:
          if (!m.io_counter.ContainsKey(nr)) {
            m.io_counter.Add(nr, new IO_counter(m.Type_counter, String.Format("C{0}", nr), area, nr));
          }
          if (type == m.Type_counter) return (m.io_counter[nr]);
          return (m.io_counter[nr].getAlternateIO(type));
      }
      return (null);
    }
    /// <summary>
    /// Next candidate numbers for automatic allocation. They only move upward until
    /// resetUnusedPhysical sets them back to 0.
    /// </summary>
    private uint physicalTimerAuto = 0;
    private uint physicalCounterAuto = 0;
    /// <summary>
    /// Allocates the lowest number from the running cursor that is either unused or has no
    /// referencing gates. For example, with T0 and T1 referenced and T2 absent, the loop tries 0, 1
    /// and 2 and returns T2, leaving the cursor at 3. A timer or counter type requested in the D
    /// integer area is redirected to its own area.
    /// </summary>
    public override IO getIO(datatype type, dataArea area) {
      uint nr;
      switch (area) {
        case dataArea.PLC_Timer_M:
          do {
            nr = physicalTimerAuto++;
          } while (m.io_timer.ContainsKey(nr) && m.io_timer[nr].References.Count > 0);
          return (this.getIO(type, area, nr));
        case dataArea.PLC_Counter_:
          do {
            nr = physicalCounterAuto++;
          } while (m.io_counter.ContainsKey(nr) && m.io_counter[nr].References.Count > 0);
          return (this.getIO(type, area, nr));
        case dataArea.PLC_Integer_D:
          if (type == m.Type_timer) return (this.getIO(type, dataArea.PLC_Timer_M));
          if (type == m.Type_counter) return (this.getIO(type, dataArea.PLC_Counter_));
          break;
      }
      return (null);
    }

    public override void resetUnusedPhysical() {
      base.resetUnusedPhysical();
      physicalTimerAuto = 0;
      physicalCounterAuto = 0;
    }

    /// <summary>
    /// Resets every physical timer and counter so the next run starts from a cleared state.
    /// </summary>
    public override void stopSim() {
      base.stopSim();
      foreach (var pair in m.io_timer) pair.Value.clear();
      foreach (var pair in m.io_counter) pair.Value.clear();
    }

  }

  /// <summary>
  /// Datatype for timer variables. Besides its own type it can also be viewed as a bool, which is
  /// the timer's Q output.
  /// </summary>
  public class datatype_timer : datatype {
    public datatype_timer(Main m)
      : base(m.Sim) {
        this.M = m;
    }
    public Main M { get; private set; }
    public override IO createIO(String name, pou Owner) {
      return (new IO_timer(this, name, Owner));
    }

    public override bool canGetAlternateIO(datatype type) {
      if (type == Sim.Type_bool) return (true);
      return (base.canGetAlternateIO(type));
    }

    /// <summary>
    /// Fixed identifier for this type, unlike Name, which comes from the plugin's localized
    /// resources.
    /// </summary>
    public override string TypeName {
      get { return ("timer_m"); }
    }

    public override string Name {
      get { return (M.Lng.GetString("Timer_m")); }
    }

  }

  /// <summary>
  /// Timer variable: an accumulated-time state plus a Q bit held as a child IO_bool that shares the
  /// timer's name and location.
  /// </summary>
  public class IO_timer : IO {
    private IO_bool q;

    /// <summary>
    /// Constructor for a named variable owned by a POU. Unlike the physical constructor it does not
    /// call initInstData here.
    /// </summary>
    public IO_timer(datatype_timer Type, String Name, pou Owner)
      : base(Type, Name, Owner) {
      q = new IO_bool(this.Sim.Type_bool, Name, Owner);
      this.q.parent = this;
      PropertyChanged += IO_timer_PropertyChanged;
    }
    /// <summary>
    /// Constructor for a physical timer at a data area and number, as created by genIO. It sets up
    /// the instance data at once.
    /// </summary>
    public IO_timer(datatype_timer Type, String Name, dataArea Area, uint Nr)
      : base(Type, Name, Area, Nr) {
      q = new IO_bool(this.Sim.Type_bool, Name, Area, Nr);
      this.q.parent = this;
      PropertyChanged += IO_timer_PropertyChanged;

      this.initInstData(0);
    }

    /// <summary>
    /// Keeps Q's name in step with the timer's name when it is renamed.
    /// </summary>
    void IO_timer_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      if (e.PropertyName == "Name") {
        this.q.Name = Name;
      }
    }
    public override bool DisplayAsOn {
      get { return (this.q.DisplayAsOn); }
    }

    public IO_bool Q {
      get {
        return (this.q);
      }
    }

    /// <summary>
    /// Updates Q only when the value differs, copies it into a related timer, and then notifies
    /// references. Skipping unchanged values avoids a notification every simulation step.
    /// </summary>
    public void setQval(bool value) {
      if (this.Q.Value != value) {
        this.Q.Value = value;
        if (this.RelatedIO is IO_timer) {
          ((IO_timer)this.RelatedIO).setQval(value);
        }
        this.referenceNotify(Reference_Reason.Changed);
      }
    }
    /// <summary>
    /// When a related timer's Q changes, the value is copied into this Q. DisplayAsOn is raised on
    /// changes to either Q so bound displays refresh.
    /// </summary>
    public override void IO_notify(IO instance, Reference_Reason reason) {
      base.IO_notify(instance, reason);
      if (this.relatedIO is IO_timer && instance == ((IO_timer)this.relatedIO).q) {
        this.relatedIOchanged();
      }
      if (reason == Reference_Reason.Changed) {
        if (instance == this.q || (this.relatedIO is IO_timer && instance == ((IO_timer)this.relatedIO).q)) this.OnPropertyChanged("DisplayAsOn");
      }
    }
    protected override void relatedIOchanged() {
      if (this.RelatedIO is IO_timer) {
        this.q.Value = ((IO_timer)this.RelatedIO).q.Value;
      }
    }
    /// <summary>
    /// Q belongs to the timer and cannot be deleted on its own.
    /// </summary>
    public override void IO_deleted(IO instance) {
      if (instance == this.q) throw new InvalidOperationException();
      base.IO_deleted(instance);
    }
    /// <summary>
    /// A bool view of a timer returns its Q, which lets a timer name be used where a bool contact
    /// is expected.
    /// </summary>
    public override IO getAlternateIO(datatype type) {
      if (type == this.Sim.Type_bool) return (this.q);
      return (base.getAlternateIO(type));
    }
    /// <summary>
    /// Instance data is a two-slot array: slot 0 holds the timer's accumulated time and index 1 is
    /// passed to Q. gate_timer reads slot 0 to share state between gates bound to the same timer.
    /// </summary>
    public override void initInstData(int index) {
      instIndex = index;
      this.InstData = new Object[] { new gate_timer_inst_data(), null };
      this.q.initInstData(1);
    }

    /// <summary>
    /// Clears Q and replaces the accumulated time with a new zeroed record. The time reset is
    /// skipped if instance data was never set up.
    /// </summary>
    public override void clear() {
      this.q.Value = false;
      this.OnPropertyChanged("DisplayAsOn");
      if (this.InstData != null) ((object[])this.InstData)[0] = new gate_timer_inst_data();
    }
  }

  /// <summary>
  /// Editor command that inserts a timer gate at the current rung position.
  /// </summary>
  public class cmd_ton : command {
    private enum mode { invalid, top, selpin }

    private Main m;
    public Main M { get { return (this.m); } }
    public cmd_ton(Editor Owner, Main M)
      : base(Owner) {
      this.m = M;
    }

    /// <summary>
    /// Depends on curr_m, which updateTool computes, so updateTool must run before Click. In top
    /// mode the timer becomes the rung's first gate. On a selected input pin the timer is placed in
    /// front: the pin's source moves to the timer's IN and the timer's Q drives the pin. On a
    /// selected output pin it is placed after: the first destination moves to Q and the pin feeds
    /// IN. With no signal, the timer becomes the top gate. The new Q pin is then selected.
    /// </summary>
    public override void Click() {
      var g = (gate_timer)m.LF.The_plugin.GetGateCreator("Timer_M").create(owner.SelectedRung);

      switch (this.curr_m) {
        case mode.top:
          owner.SelectedRung.Topgate = g;
          break;
        case mode.selpin: {
            var p = (pin_bool)owner.SelectedRung.TheSelectedPin;
            switch (p.Dir) {
              case pin_base.direction.input:
                if (p.Signal != null) {
                  var src = p.Signal.Src;
                  if (src != null) {
                    src.disconnect();
                    g.Pin_in.connect(src);
                  }
                }
                g.Pin_Q.connect(p);
                break;
              case pin_base.direction.output:
                if (p.Signal != null) {
                  var dst = p.Signal.Dst[0];
                  p.disconnect();
                  g.Pin_Q.connect(dst);
                }
                else {
                  owner.SelectedRung.Topgate = g;
                }
                g.Pin_in.connect(p);
                break;
            }
          }
          break;
      }
      this.owner.SelectedRung.setSelectionLDpin(g, g.Pin_Q, "SelectedPinQLD");
      this.owner.SelectedRung.OnModified();
    }

    /// <summary>
    /// Empty rung gives top; a selected bool input or output pin gives selpin; anything else
    /// disables the command.
    /// </summary>
    private mode calcMode() {
      if (owner.SelectedRung == null) return mode.invalid;
      if (owner.SelectedRung.Topgate == null) return mode.top;
      if (owner.SelectedRung.TheSelectedPin != null) {
        var p = owner.SelectedRung.TheSelectedPin as pin_bool;
        if (p != null && (p.Dir == pin_base.direction.input || p.Dir == pin_base.direction.output)) {
          return mode.selpin;
        }
      }
      return mode.invalid;
    }

    mode curr_m;
    public override void updateTool() {
      this.Enable = (this.curr_m = this.calcMode()) != mode.invalid;
    }
  }

  /// <summary>
  /// Timer gate on a rung with one bool input, one bool Q output, an optional timer variable (IO)
  /// and an optional integer preset (PT).
  /// </summary>
  public class gate_timer : gate, IO_reference {
    Main m;

    IO_timer io;
    IO_int pt;
    pin_bool pin_in;
    pin_bool pin_Q;
    public gate_timer(rung Owner, gate_type Type, Main M)
      : base(Owner, Type) {
      this.m = M;
      this.Pin_in = new pin_bool(this, pin_base.direction.input);
      this.Pin_Q = new pin_bool(this, pin_base.direction.output);
      this.ld = new timerLD(this);
    }
    /// <summary>
    /// Writes the pins under the ids Q and IN, and the IO and PT references only when they are set.
    /// load reads the same ids back.
    /// </summary>
    public override void save(plfile_save file) {
      base.save(file);
      file.writeId("Q");
      Pin_Q.save(file);
      file.writeId("IN");
      Pin_in.save(file);
      if (this.io != null) {
        file.writeId("IO");
        this.io.saveRef(file);
      }
      if (this.pt != null) {
        file.writeId("PT");
        this.pt.saveRef(file);
      }
    }
    public override bool load(string prop, plfile_load file) {
      switch (prop) {
        case "Q":
          Pin_Q.load(file);
          return (true);
        case "IN":
          Pin_in.load(file);
          return (true);
        // Resolves the saved reference against the program block's local variables as well as
        // global or physical IO.
        case "IO": {
            this.IO = (IO_timer)this.Sim.getIO(this.m.Type_timer, file, this.Owner.Owner.ProgramBlock.LocalVariables);
          }
          return (true);
        case "PT": {
            this.PT = (IO_int)this.Sim.getIO(this.Sim.Type_int, file, this.Owner.Owner.ProgramBlock.LocalVariables);
          }
          return (true);
      }
      return (base.load(prop, file));
    }
    public Main M { get { return (this.m); } }

    /// <summary>
    /// Adds and removes this gate in the timer's References list when it changes. genIO's
    /// auto-allocation checks that list to decide whether a number is still in use. The displayed
    /// text follows the timer's name.
    /// </summary>
    public IO_timer IO {
      get { return (this.io); }
      set {
        if (this.io != value) {
          if (this.io != null) {
            this.io.References.Remove(this);
            this.OutputText = "";
          }
          this.io = value;
          if (this.io != null) {
            this.io.References.Add(this);
            this.OutputText = this.io.Name;
          }
          OnPropertyChanged("IO");
          Owner.OnModified();
        }
      }
    }

    public IO_int PT {
      get { return (this.pt); }
      set {
        if (this.pt != value) {
          if (this.pt != null) {
            this.pt.References.Remove(this);
          }
          this.pt = value;
          if (this.pt != null) {
            this.pt.References.Add(this);
          }
          OnPropertyChanged("PT");
          Owner.OnModified();
        }
      }
    }

    #region IO_reference Members

    /// <summary>
    /// If a referenced variable is deleted, the gate drops its reference to it.
    /// </summary>
    public void IO_deleted(IO instance) {
      if (instance == this.io) this.IO = null;
      if (instance == this.pt) this.PT = null;
    }

    /// <summary>
    /// On a description change only the timer's displayed name is refreshed.
    /// </summary>
    public void IO_notify(IO instance, Reference_Reason reason) {
      if (instance == this.io && reason == Reference_Reason.changeDescription) {
        this.OutputText = io.Name;
        Owner.OnModified();
      }
    }

    #endregion

    #region Drawing members

    public pin_bool Pin_in {
      get { return this.pin_in; }
      set {
        if (this.pin_in != value) {
          this.pin_in = value;
          this.OnPropertyChanged("Pin_in");
          this.Owner.OnModified();
        }
      }
    }
    public pin_bool Pin_Q {
      get { return this.pin_Q; }
      set {
        if (this.pin_Q != value) {
          this.pin_Q = value;
          this.OnPropertyChanged("Pin_Q");
          this.Owner.OnModified();
        }
      }
    }

    timerLD ld;
    public override FrameworkElement LD {
      get { return ld; }
    }

    bool selectedPinQLD = false;
    public bool SelectedPinQLD {
      get {
        return selectedPinQLD;
      }
      set {
        if (selectedPinQLD != value) {
          selectedPinQLD = value;
          this.OnPropertyChanged("SelectedPinQLD");
        }
      }
    }
    bool selectedPinINLD = false;
    public bool SelectedPinINLD {
      get {
        return selectedPinINLD;
      }
      set {
        if (selectedPinINLD != value) {
          selectedPinINLD = value;
          this.OnPropertyChanged("SelectedPinINLD");
        }
      }
    }
    public override void clearSelection() {
      base.clearSelection();
      this.SelectedPinQLD = this.SelectedPinINLD = false;
    }

    private bool statusLDin = false;
    public bool StatusLDin {
      get { return statusLDin; }
      set {
        if (statusLDin != value) {
          statusLDin = value;
          OnPropertyChanged("StatusLDin");
        }
      }
    }
    private bool statusLDout = false;
    public bool StatusLDout {
      get { return statusLDout; }
      set {
        if (statusLDout != value) {
          statusLDout = value;
          OnPropertyChanged("StatusLDout");
        }
      }
    }
    /// <summary>
    /// Elapsed time as a fraction of the preset, from 0 to 1, for the LD display.
    /// </summary>
    private double statusTE = 0;
    public double StatusTE {
      get { return statusTE; }
      set {
        if (statusTE != value) {
          statusTE = value;
          OnPropertyChanged("StatusTE");
        }
      }
    }
    #endregion

    public override void deleteLD() {
      deleteGateConnectLD(Pin_in, Pin_Q);
    }

    public override void setSelectionDragLD(FrameworkElement reference, double x1, double y1, double x2, double y2, pin_base parent) {
      if (ld.hitTest(reference, x1, y1, x2, y2)) Owner.SelectedLD.Add(this);
      if (Pin_in.Signal != null && Pin_in != parent) Pin_in.Signal.setSelectionDragLD(reference, x1, y1, x2, y2, Pin_in);
      if (Pin_Q.Signal != null && Pin_Q != parent) Pin_Q.Signal.setSelectionDragLD(reference, x1, y1, x2, y2, Pin_Q);
    }


    /// <summary>
    /// instData slots follow getInstData's order: the gate's own time record when no IO is bound,
    /// then the input signal's data, then Q's data, each only when present and not the calling pin.
    /// An unconnected input counts as on. The preset is PT × 0.1, so PT 50 gives 5.0. While the
    /// input is on, time grows by sim_deltaT and stops at the preset. Q turns on once time equals
    /// the preset. If the input drops, time returns to 0. Without a PT the preset is 0, so Q simply
    /// follows the input.
    /// </summary>
    public override void simulate(object instData, pin_base parent) {
      int curOfs = 0;
      gate_timer_inst_data d;
      if (this.io == null) d = (gate_timer_inst_data)((object[])instData)[curOfs++]; else d = (gate_timer_inst_data)((object[])this.io.InstData)[0];
      bool input;
      if (Pin_in.Signal != null) {
        if (Pin_in != parent) Pin_in.Signal.simulate(((object[])instData)[curOfs++], Pin_in);
        input = ((signal_bool)Pin_in.Signal).V;
      }
      else input = true;
      double value = this.PT != null ? this.PT.Value * 0.1 : 0.0;
      if (input) d.time += Owner.Owner.sim_deltaT;
      else d.time = 0;
      if (value < 0) value = 0;
      if (d.time > value) d.time = value;

      bool output = d.time == value && input;

      if (this.io != null) this.io.setQval(output);
      if (Pin_Q.Signal != null) {
        ((signal_bool)Pin_Q.Signal).V = output;
        if (Pin_Q != parent) Pin_Q.Signal.simulate(((object[])instData)[curOfs++], Pin_Q);
      }
      if (Owner.Owner.dispInstance) {
        this.StatusLDin = input;
        this.StatusLDout = output;
        this.StatusTE = value > 0.0 ? d.time / value : (output ? 1 : 0);
      }
    }

    /// <summary>
    /// Read-only version of simulate: it evaluates signals but never advances the time. When the
    /// timer has a related IO, it shows that IO's record, and Q is read from the timer itself
    /// rather than being recomputed.
    /// </summary>
    public override void monitor(object instData, pin_base parent) {
      int curOfs = 0;
      gate_timer_inst_data d;
      if (this.io == null) d = (gate_timer_inst_data)((object[])instData)[curOfs++]; else if (this.io.RelatedIO == null) d = (gate_timer_inst_data)((object[])this.io.InstData)[0]; else d = (gate_timer_inst_data)((object[])this.io.RelatedIO.InstData)[0];
      bool input;
      if (Pin_in.Signal != null) {
        if (Pin_in != parent) Pin_in.Signal.monitor(((object[])instData)[curOfs++], Pin_in);
        input = ((signal_bool)Pin_in.Signal).V;
      }
      else input = true;
      double value = this.PT != null ? this.PT.Value * 0.1 : 0.0;
      bool output = this.io != null ? this.io.Q.Value : (d.time >= value && input);

      if (Pin_Q.Signal != null) {
        ((signal_bool)Pin_Q.Signal).V = output;
        if (Pin_Q != parent) Pin_Q.Signal.monitor(((object[])instData)[curOfs++], Pin_Q);
      }
      if (Owner.Owner.dispInstance) {
        this.StatusLDin = input;
        this.StatusLDout = output;
        this.StatusTE = value > 0.0 ? d.time / value : (output ? 1 : 0);
      }
    }

    /// <summary>
    /// Sizes the array for the worst case: one slot for Q, one more when called without a parent
    /// pin (both pins may need data), and one for a private time record when no IO is bound. Unused
    /// trailing slots stay null.
    /// </summary>
    public override object getInstData(pin_base parent) {
      int count = 1;
      if (parent == null) count++;
      if (this.io == null) count++;
      object[] res = new object[count];
      int curOfs = 0;
      if (this.io == null) res[curOfs++] = new gate_timer_inst_data();
      if (Pin_in != parent && Pin_in.Signal != null) res[curOfs++] = Pin_in.Signal.getInstData(Pin_in);
      if (Pin_Q != parent && Pin_Q.Signal != null) res[curOfs++] = Pin_Q.Signal.getInstData(Pin_Q);
      return (res);
    }

    public override void stopSim(pin_base parent) {
      if (Pin_in != parent && Pin_in.Signal != null) Pin_in.Signal.stopSim(Pin_in);
      if (Pin_Q != parent && Pin_Q.Signal != null) Pin_Q.Signal.stopSim(Pin_Q);
      this.StatusLDin = this.StatusLDout = false;
      this.StatusTE = 0;
    }

    /// <summary>
    /// Emits instruction-list text: the input source's code, then OUT with the timer name, then the
    /// preset as "K value" for a constant or "D nr" for a data register. "LD" plus the timer name
    /// is added when Q drives something. Missing parts are shown as "??". A PT in any other area
    /// adds no preset line.
    /// </summary>
    public override string getIL() {
      StringBuilder res = new StringBuilder();
      if (this.Pin_in.Signal != null && Pin_in.Signal.Src != null) {
        res.Append(Pin_in.Signal.Src.Owner.getIL());
        res.Append('\n');
      }
      else {
        res.Append("?? ??\n");
      }
      res.Append("OUT ");
      res.Append(this.IO == null ? "??" : this.IO.Name);
      if (this.PT == null) {
        res.Append("\nK ??");
      }
      else {
        if (this.PT.Area == dataArea.PLC_Integer_K) {
          res.Append("\nK ");
          res.Append(this.PT.Value.ToString());
        }
        else if (this.PT.Area == dataArea.PLC_Integer_D) {
          res.Append("\nD ");
          res.Append(this.PT.Nr.ToString());
        }
      }
      if (Pin_Q.Signal != null) {
        res.Append("\nLD ");
        res.Append(this.IO == null ? "??" : this.IO.Name);
      }
      return (res.ToString());
    }

    /// <summary>
    /// Visits the Q side before the IN side after the base class handles the gate itself.
    /// </summary>
    public override void parseRung(pin_base pin, gate.parseRungCallback fIn, gate.parseRungCallback fOut, object data) {
      base.parseRung(pin, fIn, fOut, data);
      parseRungOut(this.Pin_Q, pin, fIn, fOut, data);
      parseRungOut(this.Pin_in, pin, fIn, fOut, data);
    }
  }

  /// <summary>
  /// Per-timer state: elapsed time, capped at the preset by simulate.
  /// </summary>
  public class gate_timer_inst_data {
    public double time;
  }

  public class gate_timer_type : gate_type {
    public Main m;
    public gate_timer_type(Main M)
      : base(M.LF.The_plugin) {
        this.m = M;
    }

    public override gate create(rung Owner) {
      return new gate_timer(Owner, this, this.m);
    }

    /// <summary>
    /// Must match the id that cmd_ton passes to GetGateCreator.
    /// </summary>
    public override string TypeId {
      get { return ("Timer_M"); }
    }
  }
}
