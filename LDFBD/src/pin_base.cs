/*
 * Models a typed connection point on a gate and the signal net it belongs to. A pin has a fixed
 * direction and at most one signal. connect in a derived class attaches it, and disconnect
 * detaches it and dissolves a net left with a single pin. save and load serialize the whole net
 * from one pin by nesting the other pins' gates inside a block, with the owner's save_load_pin
 * marking the signal already being handled, so the pin leading back writes or reads '*' instead of
 * recursing.
 */
using DrasaRia.PLFile;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace plcsim.LDFBD {
    public abstract class pin_base : PLCsimItem {
        public enum direction {
            input,
            in_out,
            output,
        }

        public class PinDirectionsMismatchException : Exception {
            public PinDirectionsMismatchException(string message) : base(message) { }
            public PinDirectionsMismatchException() : base() { }
        }

        /// <summary>
        /// Null while the pin is unconnected; save writes '.' and load reads '.' for that case.
        /// </summary>
        private signal_base signal = null;
        private direction dir;
        /// <summary>
        /// The owning gate; its save_load_pin serves as shared state during save and load.
        /// </summary>
        private gate owner;

        public pin_base(gate Owner, direction Dir) : base(Owner.Sim) {
            owner = Owner;
            dir = Dir;
        }

        public signal_base Signal {
            get { return signal; }
            set {
                if (signal != value) {
                    signal = value;
                    OnPropertyChanged("Signal");
                }
            }
        }

        public direction Dir {
            get { return dir; }
        }

        public abstract datatype Type { get; }

        public gate Owner {
            get { return owner; }
            internal set {
                if (owner != value) {
                    owner = value;
                    OnPropertyChanged("Owner");
                }
            }
        }

        public abstract void connect(pin_base pin);

        /// <summary>
        /// Removes this pin from its signal, as source or destination, and notifies its gate. A net
        /// left with a source and no destinations, or with no source and one destination, is
        /// dissolved, so no pin keeps a one-ended signal. A larger net with no source just has its
        /// remaining pins notified.
        /// </summary>
        public void disconnect() {
            if (signal == null) return;
            signal_base sig = signal;

            Signal = null;
            if (this == sig.Src) {
                sig.Src = null;
            }
            else {
                sig.Dst.Remove(this);
            }

            owner.connChanged(this);

            if (sig.Src != null) {
                if (sig.Dst.Count == 0) {
                    pin_base dPin = sig.Src;
                    sig.Src.Signal = null;
                    sig.Src = null;
                    dPin.Owner.connChanged(dPin);
                }
            }
            else {
                if (sig.Dst.Count == 1) {
                    pin_base dPin = sig.Dst[0];
                    sig.Dst[0].Signal = null;
                    sig.Dst.RemoveAt(0);
                    dPin.Owner.connChanged(dPin);
                }
                else
                    sig.connChanged();
            }
        }

        /// <summary>
        /// Writes this pin's gate as its type id followed by a block holding the gate's own save.
        /// During that save, save_load_pin points at the signal being written, so the gate's pin on
        /// that signal emits '*'. The previous value is restored afterwards, because saves nest.
        /// </summary>
        private void save_helper(plfile_save file) {
            signal_base tmp = owner.save_load_pin;
            owner.save_load_pin = signal;
            file.writeId(owner.Type.TypeId);
            using (plfile_save file2 = file.startBlock()) {
                owner.save(file2);
            }
            owner.save_load_pin = tmp;
        }

        /// <summary>
        /// Example: gate A's output drives gate B's input. Saving from A's pin writes a block with
        /// B's type id and B's data; inside it, B's input pin finds B.save_load_pin equal to the
        /// signal and writes '*' instead of writing A again.
        /// </summary>
        public void save(plfile_save file) {
            if (signal == null) {
                file.writeLiterally(".\n");
                return;
            }

            if (owner.save_load_pin == signal) {
                file.writeLiterally("*\n");
                return;
            }

            // The pin being saved is skipped; the source goes first, then each destination in
            // collection order.
            using (plfile_save file2 = file.startBlock()) {
                if (signal.Src != null && signal.Src != this) {
                    signal.Src.save_helper(file2);
                }
                foreach (pin_base pin in signal.Dst) {
                    if (pin != this)
                        pin.save_helper(file2);
                }
            }
        }

        /// <summary>
        /// Reverses save. '*' attaches to the signal the caller placed in save_load_pin after
        /// checking that one exists and that its type matches; an output pin becomes its source,
        /// any other pin a destination.
        /// </summary>
        public void load(plfile_load file) {
            char ch = file.findNextChar();
            switch (ch) {
                case '*':
                    file.readCharacter();
                    if (owner.save_load_pin == null) {
                        file.error(owner.Owner.Owner.Plugin.Lng.GetString("ErrLoadNoConn"));
                        return;
                    }
                    if (owner.save_load_pin.Type != this.Type) {
                        file.error(owner.Owner.Owner.Plugin.Lng.GetString("ErrLoadBadConn"));
                        return;
                    }
                    if (dir == direction.output) {
                        Signal = owner.save_load_pin;
                        owner.save_load_pin.Src = this;
                    }
                    else {
                        Signal = owner.save_load_pin;
                        owner.save_load_pin.Dst.Add(this);
                    }
                    return;
                case '.':
                    file.readCharacter();
                    return;
            }

            // A block means a new net: connect(null) gives this pin a fresh signal. Each listed
            // gate is then created from its type id with save_load_pin set to that signal, so the
            // gate's '*' pin joins the net during its own load.
            using (plfile_load file2 = file.startBlock(true)) {
                connect(null);
                while (file2.findNext()) {
                    string id = file2.readId();
                    gate_type type = owner.Owner.Owner.Plugin.GetGateCreator(id);
                    if (type == null) {
                        file2.error(Sim.Lng.GetString("Err_LoadUnknown")
                            + " " + string.Format(owner.Owner.Owner.Plugin.Lng.GetString("ErrLoadUnknownGate"), id));
                    }
                    else {
                        gate gate = type.create(owner.Owner);
                        gate.save_load_pin = signal;
                        using (plfile_load file3 = file2.startBlock(true)) {
                            while (file3.findNext()) {
                                string command = file3.readId();
                                // A command the gate does not recognise is reported as an error,
                                // and reading carries on with the next command.
                                if (!gate.load(command, file3)) {
                                    file2.error(Sim.Lng.GetString("Err_LoadUnknown")
                                        + " " + string.Format(owner.Owner.Owner.Plugin.Lng.GetString("ErrLoadUnknownGateCmd"), id, command));
                                }
                            }
                        }
                        gate.save_load_pin = null;
                    }
                }
            }
        }
    }
}
