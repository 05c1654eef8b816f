using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using plcsim.LDFBD;

namespace plcsim.LDFBD_TRIG
{
    /// <summary>
    /// Interaction logic for trigLD.xaml
    /// </summary>
    public partial class trigLD : UserControl // inherit from UserControl, because it is a 'parallel' view.
    {
        // owner is the actual gate object that will replicate the state so that they will show the same thing.

        private gate_trig owner;

        public trigLD()
        {
            InitializeComponent();
        }
        // owner can be accessed externally. only get is allowed so that replicated gate cannot change who the owner is.
        public gate_trig Owner
        {
            get { return owner; }
        }

        // constructor, only call this, and do not refer the default constructor.
        public trigLD(gate_trig Owner)
        {
            this.owner = Owner;
            InitializeComponent();
        }

        /// <summary>
        /// Returns true when the block's border overlaps the rectangle (x1,y1)-(x2,y2) given in
        /// reference coordinates, with x1 &lt;= x2 and y1 &lt;= y2 expected. Touching edges count
        /// as a hit: a block spanning x 10..50 meets a selection spanning x 50..90. The reference
        /// must be an ancestor of this view, or TransformToAncestor throws.
        /// </summary>
        public bool hitTest(FrameworkElement reference, double x1, double y1, double x2, double y2)
        {
            Point P1 = this.bkb.TransformToAncestor(reference).Transform(new Point(0, 0));
            Point P2 = this.bkb.TransformToAncestor(reference).Transform(new Point(this.bkb.ActualWidth, this.bkb.ActualHeight));

            return (P1.X <= x2 && P2.X >= x1 && P1.Y <= y2 && P2.Y >= y1);
        }

        private void PinIN_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A click on a pin that is already selected clears the whole selection rather than
                // deselecting just that pin.
                if (this.owner.SelectedPinINLD)
                {
                    this.owner.Owner.clearSelectionLD();
                }
                else
                {
                    this.owner.Owner.setSelectionLDpin(this.owner, this.owner.Pin_in, "SelectedPinINLD", null);
                }

            }
            catch (Exception Ex)
            {
                // The error is shown to the user instead of propagating out of the mouse handler.
                this.owner.Sim.DisplayException(Ex);
            }
        }

        private void PinOUT_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.owner.SelectedPinQLD)
                {
                    this.owner.Owner.clearSelectionLD();
                }
                else
                {
                    this.owner.Owner.setSelectionLDpin(this.owner, this.owner.Pin_Q, "SelectedPinQLD", null);
                }

            }
            catch (Exception Ex)
            {
                this.owner.Sim.DisplayException(Ex);
            }
        }

        private void Gate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // On a double-click the first press has already run the selection branch below, so
                // only the second press flips the edge mode. Modes other than the two listed are
                // left unchanged.
                if (e.ClickCount > 1)
                {
                    switch (this.owner.Mode)
                    {
                        case gate_trig.trig_modes.rising_edge:
                            this.owner.Mode = gate_trig.trig_modes.falling_edge;
                            break;
                        case gate_trig.trig_modes.falling_edge:
                            this.owner.Mode = gate_trig.trig_modes.rising_edge;
                            break;
                    }
                }
                else
                {
                    // check the status of 'ctrl' key. If it is pressed, then enter multi-selection mode.
                    if (System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        // If pin selection existsted before, clear that first.
                        if (this.owner.Owner.SelectedLDpin)
                        {
                            this.owner.Owner.clearSelectionLD();
                        }

                        // The SelectedGateLD flag and membership in SelectedLD are flipped
                        // together so that they stay in step.
                        if (this.owner.SelectedGateLD)
                        {
                            this.owner.SelectedGateLD = false; // gate shape
                            this.owner.Owner.SelectedLD.Remove(this.owner); // remove from container.
                        }
                        else
                        {
                            this.owner.SelectedGateLD = true; // gate shape
                            this.owner.Owner.SelectedLD.Add(this.owner); // add to list
                        }
                        e.Handled = true; // prevent it goes to call Simulation screen.
                    }
                    else
                    {
                        // Without Ctrl, a click on an already selected gate clears the whole
                        // selection, not just this gate.
                        if (this.owner.SelectedGateLD)
                        {
                            this.owner.Owner.clearSelectionLD();
                        }
                        else
                        {
                            this.owner.Owner.setSelectionLDgate(this.owner); // add this gate to the selection.
                        }
                        e.Handled = true; // prevent it goes to call Simulation screen.
                    }

                }
            }
            catch (Exception Ex)
            {
                this.owner.Sim.DisplayException(Ex);
            }


        }

    }
}
