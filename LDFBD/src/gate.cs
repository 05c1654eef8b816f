/*
 * Abstract base for gates on a rung: it keeps the owning rung and the gate_type, while subclasses
 * supply the LD visual, simulation and monitoring. Selection and output text raise change
 * notifications. parseRung and parseRungOut walk the connection graph through pin signals, calling
 * fIn on entry pins and fOut on exit pins. deleteGateConnectLD unlinks a gate from its rung chain,
 * rejoining its neighbours and merging or collapsing logic_and gates.
 */
using System;
using System.Collections.Generic;
using DrasaRia.PLFile;
using System.Windows;

namespace plcsim.LDFBD
{
    /// <summary>
    /// Represents a gate (like an OR or a AND or even more complicated components) in the LD/FBD editor.
    /// </summary>
    public abstract class gate :PLCsimItem 
    {
        internal signal_base save_load_pin ;
        /// <summary>
        /// Traversal callback that receives the visited pin, the gate owning it, and the caller's
        /// data object, which is passed unchanged through the walk.
        /// </summary>
        public delegate void parseRungCallback(pin_base pin, gate g, object data);
        private rung owner;
        private gate_type type;
        private bool selectedGateLD = false;
       
        public abstract FrameworkElement LD { get; }
        public abstract void deleteLD();
        public abstract void setSelectionDragLD(FrameworkElement reference, double x1, double y1, double x2, double y2, pin_base parent);
        public abstract void simulate(object instData, pin_base parent);
        public abstract object getInstData(pin_base parent);
        public abstract void stopSim(pin_base parent);
        public abstract void monitor(object instData, pin_base parent);

       
        string outputText = "";

        public gate(rung Owner, gate_type Type)
            :base(Owner.Sim)
        {
            owner = Owner;
            type = Type;
        }

        public rung Owner
        {
            get { return owner; }
        }

        public gate_type Type
        {
            get { return type; }
        }

        public bool SelectedGateLD
        {
            get { return selectedGateLD; }
            set
            {
                if (selectedGateLD != value)
                {
                    selectedGateLD = value;
                    OnPropertyChanged("SelectedGateLD");
                }

            }
        }

        public virtual void clearSelection()
        {
            SelectedGateLD = false;
           
        }
        public virtual void save(plfile_save file)
        {
        }
        public virtual bool load(string prop, plfile_load file)
        {
            return false;
        }

        public virtual void connChanged(pin_base p) { }

        /// <summary>
        /// The base throws NotImplementedException, so getIL and transfer work only on subclasses
        /// that override them.
        /// </summary>
        public virtual string getIL()
        {
            throw new NotImplementedException();
        }

        public virtual void transfer(pin_base parent, transferRoutine tr)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Default visit for a pin reached from another gate: only fIn is called, and the base does
        /// not continue the walk past this gate.
        /// </summary>
        public virtual void parseRung(pin_base pin, parseRungCallback fIn, parseRungCallback fOut, object data)
        {
            if (fIn != null)
                fIn(pin, this, data);
        }

        /// <summary>
        /// Visits an exit pin, then spreads the walk over its signal to the source pin and every
        /// other destination, each through its owner's parseRung.
        /// </summary>
        protected void parseRungOut(pin_base pin, pin_base fromPin, parseRungCallback fIn, parseRungCallback fOut, object data)
        {
            // Skip the pin the walk arrived through, so the walk does not step straight back.
            if (pin == fromPin)
                return;
            if (fOut != null)
                fOut(pin, this, data);

            if (pin.Signal != null)
            {
                if (pin != pin.Signal.Src && pin.Signal.Src != null)
                    pin.Signal.Src.Owner.parseRung(pin.Signal.Src, fIn, fOut, data);

                foreach (pin_base pin2 in pin.Signal.Dst)
                    if (pin2 != pin)
                        pin2.Owner.parseRung(pin2, fIn, fOut, data);
            }
        }


        /// <summary>
        /// Removes this gate from the rung chain between inputPin and outputPin, wiring whatever
        /// fed the input to whatever the output drove, and throws InvalidOperationException when
        /// the chain has an unexpected shape.
        /// </summary>
        protected void deleteGateConnectLD(pin_bool inputPin, pin_bool outputPin)
        {
            // A top gate must have a free output; the gate feeding its input, if there is one,
            // becomes the new top gate.
            if (owner.Topgate == this)
            {
                if (outputPin.Signal != null)
                    throw new InvalidOperationException("Topgate output pin connected");
                if (inputPin.Signal == null)
                {
                    owner.Topgate = null;
                }
                else
                {
                    gate ngate = inputPin.Signal.Src.Owner;
                    inputPin.disconnect();
                    owner.Topgate = ngate;
                }
                return;
            }

            // A gate that is not the top gate must drive at least one destination, and only the
            // first destination pin is rewired.
            pin_base dstpin = outputPin.Signal.Dst[0];
            if (dstpin.Owner is logic_and)
            {
                logic_and and = (logic_and)dstpin.Owner;

                if (inputPin.Signal == null)
                {
                    // With no input, the and just loses this gate's pin from its inputs.
                    if (and.Src.Remove((pin_bool)dstpin) == false)
                        throw new InvalidOperationException("output pin not found in destination and");
                    // If only one input remains, the and collapses: that input's source is wired
                    // straight to the and's downstream pin, or becomes the top gate when the and
                    // drives nothing.
                    if (and.Src.Count == 1)
                    {
                        pin_base srcpin = and.Src[0].Signal.Src;
                        srcpin.disconnect();
                        if (and.Dst.Signal == null)
                        {
                            owner.Topgate = srcpin.Owner;
                        }
                        else
                        {
                            pin_base dst = and.Dst.Signal.Dst[0];
                            and.Dst.disconnect();
                            dst.connect(srcpin);
                        }
                    }
                }
                else
                {
                    // When an and feeds another and, the two are merged: the inner and's inputs
                    // move to the front of the outer list and are reparented. Example: outer [A,
                    // X, B], where X is this gate's pin, and inner [C, D] give [C, D, A, B].
                    if (inputPin.Signal.Src.Owner is logic_and)
                    {
                        logic_and and2 = (logic_and)inputPin.Signal.Src.Owner;
                        if (and.Src.Remove((pin_bool)dstpin) == false)
                            throw new InvalidOperationException("output pin not found in destination and");

                        int i = 0;
                        while (and2.Src.Count > 0)
                        {
                            pin_bool pin = and2.Src[0];
                            and2.Src.RemoveAt(0);
                            and.Src.Insert(i++, pin);
                            pin.Owner = and;
                        }
                    }
                    else
                    {
                        // Otherwise this gate is bypassed: its input source is detached and
                        // connected directly to the and's former input pin.
                        outputPin.disconnect();
                        pin_base srcpin = inputPin.Signal.Src;
                        srcpin.disconnect();
                        dstpin.connect(srcpin);
                    }
                }

            }
            else
            {
                // For any other destination the same bypass applies; with no input source, the
                // destination pin is left unconnected.
                outputPin.disconnect();
                if (inputPin.Signal != null)
                {
                    pin_base srcpin = inputPin.Signal.Src;
                    srcpin.disconnect();
                    dstpin.connect(srcpin);
                }
            }
        }

        public string OutputText
        {
            get { return outputText; }
            set
            {
                // A change also raises Headline on the owning rung, so views of the rung headline
                // are told as well.
                if (outputText != value)
                {
                    outputText = value;
                    OnPropertyChanged("OutputText");
                    owner.OnPropertyChanged("Headline");
                }
            }
        }

        public virtual string getOutputText()
        {
            return outputText;
        }
    }

   
}
