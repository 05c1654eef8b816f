/*
 * A ladder-diagram view of a variable-input gate, built the same way as the two-input view. Clicks
 * on the gate body and on its EN and ENO pins are sent to the selection methods of the owning
 * gate's container, reached through owner.Owner. The gate object supplies the flags that decide
 * whether a click selects or clears. hitTest supports rectangle checks against the bkb element.
 * Handler exceptions are shown through owner.Sim.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
    /// <summary>
    /// Interaction logic for variableInLD.xaml
    /// </summary>
    public partial class variableInLD : UserControl
    {
        /// <summary>
        /// The gate model for this view. It is set only by the one-argument constructor, and all
        /// the click handlers depend on it.
        /// </summary>
        private gate_variable_in_base owner;

        public variableInLD()
        {
            this.InitializeComponent();
        }


        public variableInLD(gate_variable_in_base Owner)
        {
            this.owner = Owner;
            this.InitializeComponent();
        }

        public gate_variable_in_base Owner
        {
            get
            {
                return owner;
            }
        }

        /// <summary>
        /// Inclusive overlap test between bkb's box, mapped into reference's coordinates, and
        /// (x1,y1)-(x2,y2), which expects x1&lt;=x2 and y1&lt;=y2. For example, bkb at
        /// (0,0)-(20,20) and a query of (20,5)-(30,8) only touch at x=20, which still counts, so
        /// the result is true. A query starting at x1=21 returns false.
        /// </summary>
        public bool hitTest(FrameworkElement reference, double x1, double y1, double x2, double y2)
        {
            Point p1 = bkb.TransformToAncestor(reference).Transform(new Point(0, 0));
            Point p2 = bkb.TransformToAncestor(reference).Transform(new Point(bkb.ActualWidth, bkb.ActualHeight));

            return (p1.X <= x2 && p2.X >= x1 && p1.Y <= y2 && p2.Y >= y1);

        }

        private void PinEN_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {





                // A repeat click on the selected EN pin clears the selection. A first click
                // selects it, passing the name of this same flag as a string.
                if (owner.SelectedPinENLD)
                {
                    owner.Owner.clearSelectionLD();
                }
                else
                {
                    owner.Owner.setSelectionLDpin(owner, owner.Pin_EN, "SelectedPinENLD", null);
                }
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
                // Same toggle as the EN pin, applied to ENO.
                if (owner.SelectedPinENOLD)
                {
                    owner.Owner.clearSelectionLD();
                }
                else
                {
                    owner.Owner.setSelectionLDpin(owner, owner.Pin_ENO, "SelectedPinENOLD", null);
                }
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }

        private void Gate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try {

            // Double clicks fall through without action, and e.Handled stays false.
            if (e.ClickCount <= 1)
            {
                // Ctrl-click adds this gate to the shared SelectedLD list or removes it, so
                // several gates can be selected at once.
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                {


                    // A pin selection is dropped before the gate list is changed, so pins and
                    // gates are not collected together.
                    if (owner.Owner.SelectedLDpin)
                    {
                        owner.Owner.clearSelectionLD();
                    }


                    if (owner.SelectedGateLD)
                    {

                        // Flag and list are updated in pairs so SelectedGateLD always agrees with
                        // membership in SelectedLD.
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
                    // Without Ctrl, clicking a selected gate clears the selection, and clicking an
                    // unselected one passes it to setSelectionLDgate.
                    if (owner.SelectedGateLD)
                    {
                        owner.Owner.clearSelectionLD();
                    }
                    else
                    {
                        owner.Owner.setSelectionLDgate(owner);

                    }

                    e. Handled = true;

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
