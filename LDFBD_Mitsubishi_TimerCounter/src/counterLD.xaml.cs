/*
 * Code-behind for a counter block drawn in the ladder view. It keeps a back-reference to its
 * gate_counter, reports whether the block's box overlaps a given rectangle, and turns clicks on
 * the input, output and reset pins and on the block body into selection changes on the owner's
 * container. Each handler shows any exception through owner.Sim.DisplayException.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace plcsim.LDFBD_Mitsubishi_TimerCounter
{
    /// <summary>
    /// Interaction logic for counterLD.xaml
    /// </summary>
    public partial class counterLD
    {
        /// <summary>
        /// Set only by the constructor that takes an owner; every click handler reads it.
        /// </summary>
        private gate_counter owner;

        public counterLD()
        {
            InitializeComponent();
        }

        public counterLD(gate_counter Owner)
        {
            owner = Owner;
            InitializeComponent();
        }

        public gate_counter Owner
        {
            get
            {
                return owner;
            }
        }

        /// <summary>
        /// Overlap test with inclusive edges, expecting x1 &lt;= x2 and y1 &lt;= y2. For a box at
        /// (10,10)-(50,30) and a query of (40,20)-(60,40): 10&lt;=60, 50&gt;=40, 10&lt;=40 and
        /// 30&gt;=20, so it returns true.
        /// </summary>
        public bool hitTest(FrameworkElement reference, double x1, double y1, double x2, double y2)
        {
            // The box runs from the top-left of wt to the bottom-right of wb, both mapped into
            // reference coordinates.
            Point p1 = wt.TransformToAncestor(reference).Transform(new Point(0, 0));
            Point p2 = wb.TransformToAncestor(reference).Transform(new Point(wb.ActualWidth, wb.ActualHeight));
            return p1.X <= x2 && p2.X >= x1 && p1.Y <= y2 && p2.Y >= y1;
        }

        private void Input_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A second click on a pin that is already selected clears the selection instead of
                // selecting it again.
                if (owner.SelectedPinINLD)
                {
                    owner.Owner.clearSelectionLD();
                }
                else
                {
                    // The flag name is passed so the container can set that pin's selected
                    // property on this owner.
                    owner.Owner.setSelectionLDpin(owner, owner.Pin_in, "SelectedPinINLD", null);
                }
            }
            catch (Exception err)
            {
                owner.Sim.DisplayException(err);
            }
        }

        private void Output_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (owner.SelectedPinQLD)
                {
                    owner.Owner.clearSelectionLD();
                }
                else
                {
                    owner.Owner.setSelectionLDpin(owner, owner.Pin_Q, "SelectedPinQLD", null);
                }
            }
            catch (Exception err)
            {
                owner.Sim.DisplayException(err);
            }
        }

        private void Reset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (owner.SelectedPinRSTLD)
                {
                    owner.Owner.clearSelectionLD();
                }
                else
                {
                    owner.Owner.setSelectionLDpin(owner, owner.Pin_RST, "SelectedPinRSTLD", null);
                }
            }
            catch (Exception err)
            {
                owner.Sim.DisplayException(err);
            }
        }

        private void Gate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Double-clicks on the body do nothing here.
                if (e.ClickCount <= 1)
                {
                    if ((Keyboard.IsKeyDown(Key.RightCtrl) || (Keyboard.IsKeyDown(Key.LeftCtrl))))
                    {
                        // A pin selection is cleared before a Ctrl-click, so pins and gates are
                        // never selected together.
                        if (owner.Owner.SelectedLDpin)
                        {
                            owner.Owner.clearSelectionLD();
                        }
                        // Ctrl-click toggles this block in the container's SelectedLD list,
                        // keeping that list in step with SelectedGateLD.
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
                        // Only the Ctrl path marks the event handled.
                        e.Handled = true;
                    }
                    else
                    {
                        // A plain click on an already selected block clears all selection;
                        // otherwise the container selects this block.
                        if (owner.SelectedGateLD)
                        {
                            owner.Owner.clearSelectionLD();
                        }
                        else
                        {
                            owner.Owner.setSelectionLDgate(owner);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                owner.Sim.DisplayException(err);
            }
        }
    }
}
