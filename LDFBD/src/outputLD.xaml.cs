using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

using static plcsim.PLCsim;
using System.Runtime.CompilerServices;

namespace plcsim.LDFBD
{
    /// <summary>
    /// Output element to a LD-FBD (Output)
    /// </summary>
    public partial class outputLD : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Standard Constructor. Don't use!!
        /// </summary>
        public outputLD()
            : base()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Constructor of outputLDControl with owner. Preferent to use
        /// </summary>
        /// <param name="Owner">Linked <see cref="OutGate_bool" /></param>
        public outputLD(OutGate_bool Owner)
            : base()
        {
            this.Tag  = owner = Owner;

            this.InitializeComponent();
        }

        private OutGate_bool owner = null;
        /// <summary>
        /// Linked <see cref="OutGate_bool" />
        /// </summary>
        public OutGate_bool Owner
        {
            get { return owner; }
        }

        private FrameworkElement input = null;
        /// <summary>
        /// Returns a UIElement to show on the right side of output
        /// the input status
        /// </summary>
        /// <remarks>Let the standard input status, when <c>null</c></remarks>
        public FrameworkElement Input
        {
            get { return input; }
            set
            {
                if (input != value)
                {
                    if (input != null)
                    {
                        the_panel.Children.Remove(input);
                    }

                    if (value != null)
                    {
                        // Index 0 puts the element first in the horizontal panel, ahead of
                        // ioNameCtrl. The previous one is removed first, so only one is shown.
                        the_panel.Children.Insert(0, value);
                    }

                    input = value;
                    OnPropertyChanged("Input");
                }
            }
        }

        /// <summary>
        /// Check if output element, or part of this, is inside a zoom of the specified one
        /// </summary>
        /// <param name="reference">zoom area to test</param>
        /// <param name="x1">left limit of area to test</param>
        /// <param name="x2">right limit of area to test</param>
        /// <param name="y1">top limit of area to test</param>
        /// <param name="y2">bottom limit of area to test</param>
        /// <returns>true, if there is something inside</returns>
        public bool hitTest(FrameworkElement reference, double x1, double y1, double x2, double y2)
        {
            // contactArea must be a descendant of reference, or TransformToAncestor throws. Only
            // the 30x30 contact counts, not the name editor or the pin.
            System.Windows.Media.GeneralTransform trans = contactArea.TransformToAncestor(reference);

            Point p1 = trans.Transform(new Point(0, 0));
            Point p2 = trans.Transform(new Point(contactArea.ActualWidth, contactArea.ActualHeight));

            // Inclusive overlap, so touching edges count. A contact spanning x 10..40 hits an area
            // with x1 = 40.
            return ((p1.X <= x2) && (p2.X >= x1) && (p1.Y <= y2) && (p2.Y >= y1));
        }

        #region Change management

        /// <summary>
        /// Event that inform about change of own property
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Call it when a property of this class change
        /// </summary>
        /// <param name="propertyName">Name of property changed</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Change management

        #region Circuit handling

        /// <summary>
        /// when change selected, update status
        /// </summary>
        private void Pin_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicking the pin again clears the selection.
                if (owner.SelectedPinLD)
                {
                    owner.Owner.clearSelectionLD();
                }
                else
                {
                    owner.Owner.setSelectionLDpin(owner, owner.Pin, "SelectedPinLD");
                }
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }

        #endregion Circuit handling

        /// <summary>
        /// Select gate on mouse left button
        /// </summary>
        /// <remarks>
        /// Dispatched to handle contact editor
        /// </remarks>
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Editing by mouse works only while the simulator is stopped.
                if (owner.Sim.Run == runModes.stop)
                {
                    // The first click of a double click already arrived with ClickCount 1 and
                    // changed the selection. The second click toggles the inversion.
                    if (e.ClickCount > 1)
                    {
                        // Double click Invert Positive / Negative
                        Owner.Inverted = !Owner.Inverted;
                    }
                    else
                    {
                        if (System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl))
                        {
                            // A pin selection is dropped before gates are added to or removed from
                            // the multi-selection.
                            if (owner.Owner.SelectedLDpin)
                            {
                                owner.Owner.clearSelectionLD();
                            }

                            // The SelectedGateLD flag and the SelectedLD list must stay in step.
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
                            // A plain click toggles between no selection and this gate alone.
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
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }

        private void MenuItem_Normal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Modes map to two flags. Normal is false/false, Inverted is true/false, Set is
                // false/true, Reset is true/true.
                owner.Inverted = false;
                owner.SetReset = false;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                // Errors from the flag setters are reported by the simulator, not thrown out of
                // the menu handler.
                owner.Sim.DisplayException(ex);
            }
        }

        private void MenuItem_Inverted_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                owner.Inverted = true;
                owner.SetReset = false;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }

        private void MenuItem_Set_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                owner.Inverted = false;
                owner.SetReset = true;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }

        private void MenuItem_Reset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With SetReset on, Inverted tells Reset from Set.
                owner.Inverted = true;
                owner.SetReset = true;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }
    }
}
