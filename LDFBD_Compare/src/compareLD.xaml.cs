/*
 * Draws a comparison gate in the ladder view and turns mouse and menu input into changes on its
 * owning gate_compare and on that gate's Owner. A double click while the simulation is stopped
 * swaps the comparison for its opposite. Single clicks select the gate, and Ctrl+click adds it to
 * or removes it from a multi-selection list. Clicks on the input and output pins go through
 * setSelectionLDpin, and the context menu items set the mode directly. Every handler dereferences
 * owner, so the control needs the gate_compare constructor to be used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using plcsim;
using plcsim.LDFBD;
using plcsim.LDFBD_Compare;


namespace plcsim.LDFBD_Compare {
    /// <summary>
    /// Interaction logic for compareLD.xaml
    /// </summary>
    public partial class compareLD : UserControl {

        /// <summary>
        /// Gate model this view belongs to; it stays null when the parameterless constructor is
        /// used.
        /// </summary>
        private gate_compare owner;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public gate_compare Owner {
            get { return owner; }
        }
        #region constructor

        public compareLD() {
            InitializeComponent();
        }

        public compareLD(gate_compare Owner) {
            this.owner = Owner;
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Maps the two corners of bk into reference's coordinates and tests overlap with the
        /// rectangle (x1,y1)-(x2,y2), edges included. For example, if bk spans X 10..60, a
        /// rectangle with x1=60 and x2=80 counts as a hit. This assumes x1&lt;=x2 and y1&lt;=y2,
        /// and reference must be an ancestor of bk, or TransformToAncestor throws.
        /// </summary>
        public bool hitTest(FrameworkElement reference, double x1, double y1, double x2, double y2) {
            GeneralTransform tr = this.bk.TransformToAncestor(reference);
            Point p1 = tr.Transform(new Point(0.0, 0.0));
            Point p2 = tr.Transform(new Point(this.bk.ActualWidth, this.bk.ActualHeight));
            return p1.X <= x2 && p2.X >= x1 && p1.Y <= y2 && p2.Y >= y1;
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                // Mode changes and selection by clicking the gate body happen only while the
                // simulation is stopped.
                if (owner.Sim.Run == PLCsim.runModes.stop) {
                    // WPF raises this event for each click with a rising ClickCount, so the first
                    // click of a double click has already run the selection branch below. The
                    // switch swaps each mode for its logical negation (LT/GE, LE/GT, NE/EQ), so a
                    // second double click restores the original mode.
                    if (e.ClickCount > 1) {         // change the comparison mode
                        switch (owner.Mode) {       // with a double click
                            case gate_compare.compare_modes.LT:
                                owner.Mode = gate_compare.compare_modes.GE;
                                break;

                            case gate_compare.compare_modes.LE:
                                owner.Mode = gate_compare.compare_modes.GT;
                                break;

                            case gate_compare.compare_modes.NE:
                                owner.Mode = gate_compare.compare_modes.EQ;
                                break;

                            case gate_compare.compare_modes.GT:
                                owner.Mode = gate_compare.compare_modes.LE;
                                break;

                            case gate_compare.compare_modes.GE:
                                owner.Mode = gate_compare.compare_modes.LT;
                                break;

                            case gate_compare.compare_modes.EQ:
                                owner.Mode = gate_compare.compare_modes.NE;
                                break;
                                
                        }
                    } else {
                        // Ctrl toggles this gate in SelectedLD and keeps the SelectedGateLD flag
                        // and list membership in step. Any pin selection is cleared first, so pins
                        // and gates are not selected together.
                        if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl)) {
                            if (owner.Owner.SelectedLDpin) {
                                owner.Owner.clearSelectionLD();
                            }
                            if (owner.SelectedGateLD) {
                                owner.SelectedGateLD = false;
                                owner.Owner.SelectedLD.Remove(this.owner);
                            } else {
                                owner.SelectedGateLD = true;
                                owner.Owner.SelectedLD.Add(this.owner);
                            }
                            e.Handled = true;
                        }
                        else if (owner.SelectedGateLD) {
                            owner.Owner.clearSelectionLD();
                        }
                        else {
                            owner.Owner.setSelectionLDgate(this.owner);
                        }
                    }
                }
            } catch (Exception ex) {
                this.owner.Sim.DisplayException(ex);
            }
        }

        /// <summary>
        /// Toggles the input pin: clicking it again clears the selection. The name passed matches
        /// the SelectedPinILD flag tested here.
        /// </summary>
        private void PinI_Click(object sender, MouseButtonEventArgs e) {
            try {
                if (owner.SelectedPinILD) {
                    owner.Owner.clearSelectionLD();
                } else {
                    owner.Owner.setSelectionLDpin(this.owner, null, "SelectedPinILD", null);
                }
            } catch (Exception ex) {
                this.owner.Sim.DisplayException(ex);
            }
        }

        private void PinO_Click(object sender, MouseButtonEventArgs e) {
            try {
                if (owner.SelectedPinOLD) {
                    owner.Owner.clearSelectionLD();
                } else {
                    // Searches for a partner pin through the first destination of the output
                    // signal. If that destination's owner is not a logic gate, the compare's own
                    // pin is kept. If it is a logic gate, the pin is kept only when the
                    // destination is the last Src input of a logic_and, and then the partner
                    // becomes that AND gate's output. That output is dropped to null when its own
                    // first destination is owned by a logic gate.
                    pin_bool pin = owner.Pin;
                    if (pin != null && pin.Signal != null) {
                        logic gate = pin.Signal.Dst[0].Owner as logic;
                        if (gate != null) {
                            if (!((gate.Src[gate.Src.Count - 1] == pin.Signal.Dst[0]) && (gate is logic_and))) {
                                pin = null;
                            } else {
                                pin = gate.Dst;
                                if (pin.Signal != null && pin.Signal.Dst[0].Owner is logic) {
                                    pin = null;
                                }
                            }
                        }
                    }

                    // A null pin means the output is selected without a partner pin.
                    owner.Owner.setSelectionLDpin(this.owner, pin, "SelectedPinOLD", null);
                }
            } catch (Exception ex) {
                this.owner.Sim.DisplayException(ex);
            }
        }      

        /// <summary>
        /// The menu items set the mode directly, without the run-mode check that the double click
        /// uses.
        /// </summary>
        private void MenuItem_EQ_Click(object sender, RoutedEventArgs e) {
            this.owner.Mode = gate_compare.compare_modes.EQ;
        }

        private void MenuItem_NE_Click(object sender, RoutedEventArgs e) {
            this.owner.Mode = gate_compare.compare_modes.NE;
        }

        private void MenuItem_LT_Click(object sender, RoutedEventArgs e) {
            this.owner.Mode = gate_compare.compare_modes.LT;
        }

        private void MenuItem_LE_Click(object sender, RoutedEventArgs e) {
            this.owner.Mode = gate_compare.compare_modes.LE;
        }

        private void MenuItem_GT_Click(object sender, RoutedEventArgs e) {
            this.owner.Mode = gate_compare.compare_modes.GT;
        }

        private void MenuItem_GE_Click(object sender, RoutedEventArgs e) {
            this.owner.Mode = gate_compare.compare_modes.GE;
        }     
    }
}
