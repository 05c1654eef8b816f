using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

using plcsim;
using System.Runtime.CompilerServices;

namespace plcsim.LDFBD
{
    /// <summary>
    /// Logic element between two lines LD-FBD (Or)
    /// </summary>
    public partial class orLD : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Create standard object. Do not use!!
        /// </summary>
        public orLD()
            : base()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Create a orLD object. By the gate owner
        /// </summary>
        /// <param name="Owner"><see cref="logic_or"/> that this belongs to</param>
        public orLD(logic_or Owner)
            : base()
        {
            owner = Owner;

            this.InitializeComponent();
        }

        /// <summary>
        /// <see cref="logic_or"/> that this belongs to
        /// </summary>
        public logic_or Owner
        {
            get { return owner; }
        }

        private double baseHeight = 9;
        /// <summary>
        /// Base Height of element
        /// </summary>
        public double BaseHeight
        {
            get { return baseHeight; }
            private set
            {
                // Only a real change raises PropertyChanged, so repeated arrange passes with the
                // same height notify nothing.
                if (baseHeight != value)
                {
                    baseHeight = value;
                    OnPropertyChanged("BaseHeight");
                }
            }
        }

        /// <summary>
        /// Adjust base height to keep OUT connections level
        /// </summary>
        /// <param name="finalsize">Available space</param>
        /// <returns>Reqired space</returns>
        protected override Size ArrangeOverride(Size finalsize)
        {
            Size retval = base.ArrangeOverride(finalsize);
            // Needs the Owner constructor, at least one Src, and a signal on the last one. Sizes
            // to that rung's source element height minus 36, e.g. 66 gives a BaseHeight of 30.
            this.BaseHeight = owner.Src[owner.Src.Count - 1].Signal.Src.Owner.LD.ActualHeight - 36;
            return retval;
        }

        private logic_or owner = null;

        /// <summary>
        /// Interface to mark collection as changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Mark collection as changed
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void IN_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (owner.SelectedPinILD)
                {
                    owner.Owner.clearSelectionLD();
                }
                else
                {
                    owner.Owner.setSelectionLDpin(owner, null, "SelectedPinILD"); // pin null, we set false
                }
            }
            catch (Exception ex)
            {
                // Exceptions go to the simulator display instead of escaping the mouse handler.
                owner.Sim.DisplayException(ex);
            }
        }

        private void UT_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (owner.SelectedPinOLD)
                {
                    owner.Owner.clearSelectionLD();
                }
                else
                {
                    // Test if we are connected to our generator (last input of an AND)
                    pin_bool pin = owner.Dst;

                    if (pin?.Signal != null)
                    {
                        // Only the first destination of the signal is examined.
                        logic gate = pin.Signal.Dst[0].Owner as logic;
                        if (gate != null)
                        {
                            // A generator is an AND whose last input is fed by this OR; selection
                            // then moves to that AND's output pin.
                            if (gate.Src[gate.Src.Count - 1] == pin.Signal.Dst[0] && gate is logic_and)
                            {
                                // Here is a generator connected, move selection to it
                                pin = gate.Dst;

                                // If the AND's output already feeds another logic element, that
                                // gate shows the selection, so no pin is passed here.
                                if (pin.Signal != null && pin.Signal.Dst[0].Owner is logic)
                                {
                                    // Covered by the following gate
                                    pin = null;
                                }
                            }
                            else
                            {
                                // Connected to some other logic element, not a generator: select
                                // without a pin.
                                pin = null;
                            }
                        }
                    }

                    // pin is this OR's Dst, the generator's Dst, or null.
                    owner.Owner.setSelectionLDpin(owner, pin, "SelectedPinOLD");
                }
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }
    }
}
