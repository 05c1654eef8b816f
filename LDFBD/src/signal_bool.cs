/*
 * Holds a boolean net value plus LD display state; StatusLDout is true only while the value is
 * true and the net is marked active for simulation.
 */
using System;
using System.Windows;

namespace plcsim.LDFBD {
    public sealed class signal_bool : signal_base {
        private bool v, statusLDin, statusLDout;
        private topSignalLD ld;

        public signal_bool(pin_bool conn) : base(conn) { }

        public bool V {
            get { return v; }
            set {
                if (v != value) {
                    v = value;
                    OnPropertyChanged("V");
                    // Recomputed whenever either input changes, so StatusLDout stays equal to v &&
                    // statusLDin.
                    StatusLDout = v && statusLDin;
                }
            }
        }

        public bool StatusLDin {
            get { return statusLDin; }
            set {
                if (statusLDin != value) {
                    statusLDin = value;
                    OnPropertyChanged("StatusLDin");
                    StatusLDout = v && statusLDin;
                }
            }
        }

        public bool StatusLDout {
            get { return statusLDout; }
            set {
                if (statusLDout != value) {
                    statusLDout = value;
                    OnPropertyChanged("StatusLDout");
                }
            }
        }

        public override datatype Type {
            get { return Sim.Type_bool; }
        }

        /// <summary>
        /// Marks the net active when instance data is built, before passing the call on to the
        /// other pins.
        /// </summary>
        public override object getInstData(pin_base Pin) {
            StatusLDin = true;
            return base.getInstData(Pin);
        }

        /// <summary>
        /// Clears the active mark, which also clears StatusLDout.
        /// </summary>
        public override void stopSim(pin_base Pin) {
            StatusLDin = false;
            base.stopSim(Pin);
        }

        /// <summary>
        /// Created on first use and reused afterwards.
        /// </summary>
        public FrameworkElement LD {
            get {
                if (ld == null)
                    ld = new topSignalLD(this);
                return ld;
            }
        }
    }
}
