/*
 * Connects integer pins; each connection pairs one output with one non-output pin.
 */
using System;

namespace plcsim.LDFBD {
    public sealed class pin_int : pin_base {
        public pin_int(gate Owner, direction dir) : base(Owner, dir) { }

        public override datatype Type {
            get { return Sim.Type_int; }
        }
        /// <summary>
        /// A null pin creates a new signal with only this pin. Otherwise the types must match and
        /// exactly one side must be an output. This pin always takes the other pin's signal, which
        /// is created if the other pin has none. It becomes the source when it is the output and a
        /// destination otherwise, and all pins on the signal are then notified.
        /// </summary>
        public override void connect(pin_base pin) {
            if (pin == null) {
                new signal_int(this);
                return;
            }
            if (Type != pin.Type) {
                throw new InvalidDatatypeException(Type, pin.Type);
            }

            if (Dir == pin_base.direction.output) {
                if (pin.Dir == direction.output) {
                    throw new PinDirectionsMismatchException();
                }
                else {
                    if (pin.Signal == null)
                        new signal_int((pin_int)pin);
                    Signal = pin.Signal;
                    Signal.Src = this;
                }
            }
            else {
                if (pin.Dir != direction.output) {
                    throw new PinDirectionsMismatchException();
                }
                else {
                    if (pin.Signal == null)
                        new signal_int((pin_int)pin);
                    Signal = pin.Signal;
                    Signal.Dst.Add(this);
                }
            }
            Signal.connChanged();
        }
    }
}
