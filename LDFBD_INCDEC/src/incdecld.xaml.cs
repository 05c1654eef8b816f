/*
 * A WPF user control that draws an increment/decrement gate in ladder view and forwards its mouse
 * clicks to the gate_incdec passed to its constructor. Clicks on the EN and ENO pins toggle pin
 * selection through the owner's container. Clicks on the body flip DEC, add the gate to or remove
 * it from a multi-selection, or make it the sole selection. Exceptions from each handler are shown
 * through the owner's Sim.
 */
using System;
using System.Windows;
using System.Windows.Input;
using plcsim.LDFBD;

namespace plcsim.LDFBD_INCDEC
{
    public partial class incdecLD :
        System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set only by the one-argument constructor; every handler reaches the container and
        /// simulator through it.
        /// </summary>
        private gate_incdec owner;

        public incdecLD()
        {
            this.InitializeComponent();
        }

        public incdecLD(gate_incdec Owner)
        {
            this.owner = Owner;
            this.InitializeComponent();
        }

        public gate_incdec Owner { get { return this.owner; } }

        /// <summary>
        /// Maps bkb's top-left and bottom-right corners into reference coordinates and tests
        /// overlap with the x1..x2, y1..y2 box. Touching edges count: for a box spanning x 10 to 20
        /// and x1 = 20, the x test passes.
        /// </summary>
        public bool hitTest(FrameworkElement reference, double x1, double y1, double x2, double y2)
        {
            Point p1 = bkb.TransformToAncestor(reference).Transform(new Point(0.0, 0.0));
            Point p2 = bkb.TransformToAncestor(reference).Transform(new Point(bkb.ActualWidth, bkb.ActualHeight));

            return p1.X <= x2 && p2.X >= x1 && p1.Y <= y2 && p2.Y >= y1;
        }

        private void PinEN_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicking an already selected EN pin clears the LD selection; otherwise it
                // becomes the selected pin, with its flag's name passed as a string.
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
            // A double click only flips DEC and leaves the event unhandled.
            if(e.ClickCount > 1)
            {
                Owner.DEC = !Owner.DEC;
            }
            else if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                // Ctrl-click first drops any pin selection, then toggles this gate in the shared
                // SelectedLD list, keeping SelectedGateLD in step with membership.
                if (owner.Owner.SelectedLDpin)
                    owner.Owner.clearSelectionLD();

                if (owner.SelectedGateLD)
                {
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
                // A plain click on a selected gate clears the selection; otherwise this gate
                // becomes the only selected one.
                if (owner.SelectedGateLD)
                    owner.Owner.clearSelectionLD();
                else
                    owner.Owner.setSelectionLDgate(owner);

                e.Handled = true;
            }
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }
    }
}
