/*
 * Represents a net joining one optional source pin to any number of destination pins, and relays
 * traversal calls from one pin to every other pin on the net. Each relay skips the pin the call
 * came through and visits the source first, then the destinations in collection order. simulate
 * and monitor read the array that getInstData built by position, so the pin set and its order must
 * not change between those calls.
 */
using DrasaRia.PLFile;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace plcsim.LDFBD {
    public abstract class signal_base : PLCsimItem {
        private pin_base src;
        private ObservableCollection<pin_base> dst = new ObservableCollection<pin_base>();

        /// <summary>
        /// The first pin sets its own slot: an output becomes the source, any other direction a
        /// destination, and the pin's Signal is pointed here as well.
        /// </summary>
        public signal_base(pin_base conn) : base(conn.Sim) {
            if (conn.Dir == pin_base.direction.output) {
                Src = conn;
            }
            else
                Dst.Add(conn);
            conn.Signal = this;
        }

        public pin_base Src {
            get { return src; }
            set {
                if (src != value) {
                    src = value;
                    OnPropertyChanged("Src");
                }
            }
        }

        public ObservableCollection<pin_base> Dst {
            get { return dst; }
        }

        public void connChanged() {
            if (src != null) {
                src.Owner.connChanged(src);
            }
            foreach (pin_base pin in dst) {
                pin.Owner.connChanged(pin);
            }
        }

        public abstract datatype Type { get; }

        /// <summary>
        /// Returns one entry for each other pin, each being that pin's gate instance data built
        /// with the pin as parent. Example: with source S and destinations D1 and D2, a call from
        /// D1 gives [data of S's gate, data of D2's gate].
        /// </summary>
        public virtual object getInstData(pin_base Pin) {
            int p = 0;
            if (Pin != src && src != null)
                p++;
            foreach (pin_base pin in dst) {
                if (pin != Pin)
                    p++;
            }
            object[] instData = new object[p];
            p = 0;
            if (Pin != src && src != null) {
                instData[p++] = src.Owner.getInstData(src);
            }
            foreach (pin_base pin in dst) {
                if (pin != Pin)
                    instData[p++] = pin.Owner.getInstData(pin);
            }
            return instData;
        }

        /// <summary>
        /// Index p advances in the same order getInstData used, so each gate receives its own
        /// entry.
        /// </summary>
        public void simulate(object instData, pin_base Pin) {
            int p = 0;
            object[] instDataArr = (object[])instData;
            if (Pin != src && src != null) {
                src.Owner.simulate(instDataArr[p++], src);
            }
            foreach (pin_base pin in dst) {
                if (pin != Pin)
                    pin.Owner.simulate(instDataArr[p++], pin);
            }
        }

        public virtual void stopSim(pin_base Pin) {
            if (Pin != src && src != null) {
                src.Owner.stopSim(src);
            }
            foreach (pin_base pin in dst) {
                if (pin != Pin)
                    pin.Owner.stopSim(pin);
            }
        }

        public void monitor(object instData, pin_base Pin) {
            int p = 0;
            object[] instDataArr = (object[])instData;
            if (Pin != src && src != null) {
                src.Owner.monitor(instDataArr[p++], src);
            }
            foreach (pin_base pin in dst) {
                if (pin != Pin)
                    pin.Owner.monitor(instDataArr[p++], pin);
            }
        }

        public void transfer(pin_base Pin, transferRoutine tr) {
            if (Pin != src && src != null) {
                src.Owner.transfer(src, tr);
            }
            foreach (pin_base pin in dst) {
                if (pin != Pin)
                    pin.Owner.transfer(pin, tr);
            }
        }

        public void setSelectionDragLD(FrameworkElement reference, double x1, double y1, double x2, double y2, pin_base Pin) {
            if (Pin != src && src != null) {
                src.Owner.setSelectionDragLD(reference, x1, y1, x2, y2, src);
            }
            foreach (pin_base pin in dst) {
                if (pin != Pin)
                    pin.Owner.setSelectionDragLD(reference, x1, y1, x2, y2, pin);
            }
        }
    }
}
