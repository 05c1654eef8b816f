/*
 * Connects boolean pins, attaching a pin to an existing signal or building a new one.
 */
using System;

namespace plcsim.LDFBD {
    public sealed class pin_bool : pin_base {
        public pin_bool(gate Owner, direction dir) : base(Owner, dir) { }

        public override datatype Type {
            get { return Sim.Type_bool; }
        }

        /// <summary>
        /// A null pin creates a new signal holding only this pin. Otherwise the types must match
        /// and the directions must fit: two outputs never share a signal, an input may not connect
        /// to an in_out, and an in_out connects only to an output. Two inputs may be joined. An
        /// output or input that already has a signal takes the other pin into it; otherwise this
        /// pin joins the other pin's signal, which is created first if needed.
        /// </summary>
        public override void connect(pin_base pin) {
            if (pin == null) {
                new signal_bool(this);
                return;
            }
            if (Type != pin.Type) {
                throw new InvalidDatatypeException(Type, pin.Type);
            }

            switch (Dir) {
                case pin_base.direction.output:
                    if (pin.Dir == direction.output) {
                        throw new PinDirectionsMismatchException();
                    }
                    else if (Signal != null) {
                        pin.Signal = Signal;
                        Signal.Dst.Add(pin);
                    }
                    else {
                        if (pin.Signal == null)
                            new signal_bool((pin_bool)pin);
                        Signal = pin.Signal;
                        Signal.Src = this;
                    }
                    break;
                case pin_base.direction.input:
                    if (pin.Dir == direction.in_out) {
                        throw new PinDirectionsMismatchException();
                    }
                    else if (Signal != null) {
                        // An output joining an input's signal becomes its source; any other pin is
                        // added as a destination.
                        if (pin.Dir == direction.output) {
                            pin.Signal = Signal;
                            Signal.Src = pin;
                        }
                        else {
                            pin.Signal = Signal;
                            Signal.Dst.Add(pin);
                        }
                    }
                    else {
                        if (pin.Signal == null)
                            new signal_bool((pin_bool)pin);
                        Signal = pin.Signal;
                        Signal.Dst.Add(this);
                    }
                    break;
                case pin_base.direction.in_out:
                    if (pin.Dir != direction.output) {
                        throw new PinDirectionsMismatchException();
                    }
                    else {
                        if (pin.Signal == null)
                            new signal_bool((pin_bool)pin);
                        Signal = pin.Signal;
                        Signal.Dst.Add(this);
                    }
                    break;
            }
            // Every pin on the resulting signal is notified through its gate.
            Signal.connChanged();
        }
    }
}
