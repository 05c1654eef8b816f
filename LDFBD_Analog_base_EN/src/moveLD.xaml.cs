/*
 * Code-behind for the MOVE gate's ladder visual. It tests whether its bkb element overlaps a drag
 * rectangle and turns mouse clicks into selection changes on the owning rung. Clicking the EN or
 * ENO pin toggles that pin's selection. A plain click on the gate body selects the gate alone,
 * while a Ctrl-click toggles it within a multi-selection. Exceptions raised in the handlers are
 * passed to the simulator's DisplayException instead of propagating.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
    public partial class moveLD
    {
        gate_move owner;
        public moveLD()
        {
            this.InitializeComponent();
        }

        public moveLD(gate_move Owner)
        {
            owner = Owner;
            this.InitializeComponent();
        }

        public gate_move Owner
        {
            get
            {
                return owner;
            }
        }

        public bool hitTest(FrameworkElement reference, double x1, double y1, double x2, double y2)
        {
            // Maps bkb's upper-left corner (0,0) and lower-right corner (ActualWidth,
            // ActualHeight) into the reference element's coordinates; TransformToAncestor throws
            // if reference is not an ancestor of bkb.
            Point o1ul = bkb.TransformToAncestor(reference).Transform(new Point(0, 0));

            Point o1lr = bkb.TransformToAncestor(reference).Transform(new Point(bkb.ActualWidth, bkb.ActualHeight));
            // Inclusive overlap test that expects x1 <= x2 and y1 <= y2; a box spanning 10..50
            // overlaps a drag spanning 40..100 because 10 <= 100 and 50 >= 40, and touching edges
            // also count.
            return ((o1ul.X <= x2) && (o1lr.X >= x1) && (o1ul.Y <= y2) && (o1lr.Y >= y1));
        }

        private void PinEN_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicking an already selected EN pin clears the rung's whole selection; otherwise
                // this pin becomes the rung's selected pin.
                if (owner.SelectedPinENLD)
                    owner.Owner.clearSelectionLD();
                else
                    owner.Owner.setSelectionLDpin(owner, owner.Pin_EN, "SelectedPinENLD", null);
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }

        private void PinENO_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // ENO works the same way as EN, using the ENO pin and its selection flag.
                if (owner.SelectedPinENOLD)
                    owner.Owner.clearSelectionLD();
                else
                    owner.Owner.setSelectionLDpin(owner, owner.Pin_ENO, "SelectedPinENOLD", null);
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }

        private void Gate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Double clicks (ClickCount 2 or more) are ignored here and are not marked
                // handled.
                if (e.ClickCount <= 1)
                {
                    if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        // A Ctrl-click first clears any pin selection on the rung before toggling
                        // the gate.
                        if (owner.Owner.SelectedLDpin)
                            owner.Owner.clearSelectionLD();
                        if (owner.SelectedGateLD)
                        {
                            // The gate's flag and the rung's SelectedLD list are changed together
                            // so that they stay in step.
                            owner.SelectedGateLD = false;
                            owner.Owner.SelectedLD.Remove(owner);
                        }
                        else
                        {
                            owner.SelectedGateLD = true;
                            owner.Owner.SelectedLD.Add(owner);
                        }
                        e.Handled = true;
                    }
                    else
                    {
                        // A plain click on an already selected gate clears all selection;
                        // otherwise setSelectionLDgate selects this gate.
                        if (owner.SelectedGateLD)
                            owner.Owner.clearSelectionLD();
                        else
                            owner.Owner.setSelectionLDgate(owner);
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }
    }
}
