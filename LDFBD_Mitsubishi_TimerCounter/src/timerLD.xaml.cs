/*
 * Draws a timer block in the ladder-diagram editor and turns clicks on its input pin, output pin
 * and body into selection changes on the owning editor. Each handler reads a selection flag stored
 * on the owning gate_timer, then either clears the editor's LD selection or asks the editor to
 * select that pin or gate; Ctrl-click on the body instead toggles the gate in the editor's
 * multi-selection list. The editor uses hitTest to check the block against rectangles. Exceptions
 * raised in the handlers are passed to the simulator's display.
 */
namespace plcsim.LDFBD_Mitsubishi_TimerCounter {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Input;
    using plcsim.LDFBD;


    /// <summary>
    /// timerLD
    /// </summary>
    public partial class timerLD : UserControl {

        /// <summary>
        /// The gate_timer this control draws; it is set only by the constructor that takes it.
        /// </summary>
        gate_timer owner;
        public timerLD()
        {
            InitializeComponent();
        }

        public timerLD(gate_timer Owner)
        {
            this.owner = Owner;
            this.InitializeComponent();
        }

        public gate_timer Owner
        {
            get
            {
                return this.owner;
            }
        }

        /// <summary>
        /// Tests whether the block overlaps the given rectangle on the LD editor.
        /// </summary>
        /// <returns></returns>
        public bool hitTest(FrameworkElement reference, double x1, double y1, double x2, double y2)
        {
            // The top-left corner of wt and the bottom-right corner of wb, both in reference
            // coordinates, bound the block.
            Point pt = this.wt.TransformToAncestor(reference).Transform(new Point(0, 0));
            Point pb = this.wb.TransformToAncestor(reference).Transform(new Point(this.wb.ActualWidth, this.wb.ActualHeight));
            // Edge-inclusive overlap that expects x1<=x2 and y1<=y2; e.g. block (10,10)-(50,40)
            // against rectangle (45,35)-(100,100) gives 10<=100, 50>=45, 10<=100, 40>=35, so true.
            return (pt.X <= x2 && pb.X >= x1 && pt.Y <= y2 && pb.Y >= y1);
        }

        void Input_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicking an already selected pin clears the whole selection; otherwise the pin
                // is selected under the named flag.
                if (this.owner.SelectedPinINLD)
                {
                    this.owner.Owner.clearSelectionLD();
                }
                else
                {
                    this.owner.Owner.setSelectionLDpin(this.owner, this.owner.Pin_in, "SelectedPinINLD", null);
                }
            }
            catch (Exception ex)
            {
                this.owner.Sim.DisplayException(ex);
            }
        }

        void Output_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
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
            catch (Exception ex)
            {
                this.owner.Sim.DisplayException(ex);
            }
        }

        void Gate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only the first click counts, so a double-click does not toggle the selection a
                // second time.
                if (e.ClickCount <= 1)
                {
                    if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        // A selected pin is cleared first so that pins and gates are never
                        // selected together.
                        if (this.owner.Owner.SelectedLDpin)
                        {
                            this.owner.Owner.clearSelectionLD();
                        }
                        if(this.owner.SelectedGateLD)
                        {
                            this.owner.SelectedGateLD = false;
                            this.owner.Owner.SelectedLD.Remove(this.owner);
                        }
                        else
                        {
                            this.owner.SelectedGateLD = true;
                            this.owner.Owner.SelectedLD.Add(this.owner);
                        }
                        // Only the Ctrl path marks the event handled, which stops it bubbling to
                        // parent elements.
                        e.Handled = true;
                        return;
                    }
                    else if (this.owner.SelectedGateLD)
                    {
                        this.owner.Owner.clearSelectionLD();
                    }
                    else
                    {
                        this.owner.Owner.setSelectionLDgate(this.owner);
                    }
                }

            }
            catch (Exception ex)
            {
                this.owner.Sim.DisplayException(ex);
            }
        }
    }
}
