/*
 * A ladder-diagram view of a variable-input gate. This WPF user control turns mouse clicks on its
 * body and on its EN and ENO pins into calls on the selection methods of owner.Owner. It also
 * reports whether its bkb element overlaps a rectangle. The gate passed to the constructor holds
 * the selection flags that each handler reads to choose between selecting and clearing. Exceptions
 * thrown inside a handler are passed to owner.Sim.DisplayException instead of leaving the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using plcsim.LDFBD;

namespace plcsim.LDFBD_Analog_base_EN
{
    // Interaction logic for twoInLD.xaml



    public partial class twoInLD : UserControl
    {
        /// <summary>
        /// The gate this view belongs to. Only the one-argument constructor sets it, and every
        /// handler reaches the selection state through it.
        /// </summary>
        private gate_two_in_base owner;

        public twoInLD()
        {
            this.InitializeComponent();
        }




        public twoInLD(gate_two_in_base Owner)
        {
            this.owner = Owner;
            this.InitializeComponent();
        }

        public gate_two_in_base Owner
        {
            get
            {
                return owner;
            }
        }

        /// <summary>
        /// Tests whether bkb's bounds, mapped into reference's coordinates, overlap the rectangle
        /// (x1,y1)-(x2,y2). Edges count as overlap. The rectangle needs x1&lt;=x2 and y1&lt;=y2.
        /// For example, if bkb maps to (10,10)-(50,30), the query (40,20)-(100,100) passes all four
        /// comparisons (10&lt;=100, 50&gt;=40, 10&lt;=100, 30&gt;=20) and returns true. The
        /// reference must be an ancestor of bkb, or TransformToAncestor throws.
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





                // Clicking an EN pin that is already selected clears the whole selection.
                // Otherwise the pin is selected, and the string passed matches the name of the
                // flag tested here.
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
                if (owner.SelectedPinENOLD)
                {
                    owner.Owner.clearSelectionLD();
                }
                else
                {
                    // Works the same way as the EN pin, using the ENO pin and its own flag.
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

            // Only single clicks act here. A double click runs no branch and leaves the event
            // unhandled.
            if (e.ClickCount <= 1)
            {
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                {


                    // Any selected pin is cleared first, so a pin selection is not kept alongside
                    // the gates being collected with Ctrl.
                    if (owner.Owner.SelectedLDpin)
                    {
                        owner.Owner.clearSelectionLD();
                    }


                    if (owner.SelectedGateLD)
                    {

                        // The flag and membership in SelectedLD are always changed together, so a
                        // gate never shows as selected while it is missing from the list, or the
                        // reverse.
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
                    // A plain click on a selected gate clears the selection. On an unselected gate
                    // it hands the gate to setSelectionLDgate.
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
