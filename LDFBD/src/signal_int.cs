/*
 * Integer net; its value is the public 16-bit field v.
 */
using System;

namespace plcsim.LDFBD {
    public sealed class signal_int : signal_base {
        public short v;

        public signal_int(pin_int conn) : base(conn) { }

        public override datatype Type {
            get { return Sim.Type_int; }
        }
    }
}
