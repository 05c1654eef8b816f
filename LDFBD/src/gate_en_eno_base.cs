/*
 * Provides the shared EN/ENO behaviour for gates. The EN boolean input decides whether the derived
 * block's simulateBlock runs. The ENO boolean output carries the block's result, or false when EN
 * is low. getInstData builds a per-instance object array that simulate and monitor later read by
 * the same layout, and both walk outward through the EN and ENO signals except the one the call
 * came in through. monitor republishes the ENO stored by the last simulate instead of running the
 * block, and the StatusLD properties mirror EN and ENO only when dispInstance is set.
 */
using DrasaRia.PLFile;
using System;

namespace plcsim.LDFBD {
    public abstract class gate_en_eno_base : gate {
        /// <summary>
        /// Both are created in the constructor, so they are non-null for the gate's life; every
        /// traversal below compares them against the incoming parent pin.
        /// </summary>
        private pin_bool pin_EN, pin_ENO;

        /// <summary>
        /// Selection flags for the EN and ENO pins in the LD view; clearSelection resets both.
        /// </summary>
        private bool selectedPinENOLD, selectedPinENLD;
        /// <summary>
        /// Last EN and ENO values shown in the LD view; stopSim resets both to false.
        /// </summary>
        private bool statusLDEN, statusLDENO;

        public gate_en_eno_base(rung Owner, gate_type Type) : base(Owner, Type) {
            Pin_EN = new pin_bool(this, pin_base.direction.input);
            Pin_ENO = new pin_bool(this, pin_base.direction.output);
        }

        public override void save(plfile_save file) {
            base.save(file);
            // ENO is written before EN; load matches each block by its id, so it does not depend
            // on this order.
            file.writeId("ENO");
            pin_ENO.save(file);
            file.writeId("EN");
            pin_EN.save(file);
        }

        /// <summary>
        /// Returns true when prop is one of this class's own ids; any other id is passed to the
        /// base gate, and its result is returned.
        /// </summary>
        public override bool load(string prop, plfile_load file) {
            switch (prop) {
                case "ENO":
                    pin_ENO.load(file);
                    return true;
                case "EN":
                    pin_EN.load(file);
                    return true;
            }
            return base.load(prop, file);
        }


        public pin_bool Pin_EN {
            get { return pin_EN; }
            set {
                if (pin_EN != value) {
                    pin_EN = value;
                    OnPropertyChanged("Pin_EN");
                }
            }
        }
        public pin_bool Pin_ENO {
            get { return pin_ENO; }
            set {
                if (pin_ENO != value) {
                    pin_ENO = value;
                    OnPropertyChanged("Pin_ENO");
                }
            }
        }

        public bool SelectedPinENOLD {
            get { return selectedPinENOLD; }
            set {
                if (selectedPinENOLD != value) {
                    selectedPinENOLD = value;
                    OnPropertyChanged("SelectedPinENOLD");
                }
            }
        }

        public bool SelectedPinENLD {
            get { return selectedPinENLD; }
            set {
                if (selectedPinENLD != value) {
                    selectedPinENLD = value;
                    OnPropertyChanged("SelectedPinENLD");
                }
            }
        }

        public override void clearSelection() {
            base.clearSelection();
            SelectedPinENOLD = SelectedPinENLD = false;
        }

        public bool StatusLDEN {
            get { return statusLDEN; }
            set {
                if (statusLDEN != value) {
                    statusLDEN = value;
                    OnPropertyChanged("StatusLDEN");
                }
            }
        }
        public bool StatusLDENO {
            get { return statusLDENO; }
            set {
                if (statusLDENO != value) {
                    statusLDENO = value;
                    OnPropertyChanged("StatusLDENO");
                }
            }
        }

        public override void deleteLD() {
            deleteGateConnectLD(pin_EN, pin_ENO);
        }
        /// <summary>
        /// Forwards a drag selection across both connected signals, skipping the pin the call
        /// arrived through so the walk does not go back to the gate it came from.
        /// </summary>
        public override void setSelectionDragLD(System.Windows.FrameworkElement reference, double x1, double y1, double x2, double y2, pin_base parent) {
            if (pin_EN.Signal != null && pin_EN != parent) {
                pin_EN.Signal.setSelectionDragLD(reference, x1, y1, x2, y2, pin_EN);
            }
            if (pin_ENO.Signal != null && pin_ENO != parent) {
                pin_ENO.Signal.setSelectionDragLD(reference, x1, y1, x2, y2, pin_ENO);
            }
        }

        /// <summary>
        /// Per-instance state kept between calls: simulate stores the ENO it computed so monitor
        /// can publish it again without running the block.
        /// </summary>
        private class gate_en_eno_base_inst_data {
            public bool eno;
        }

        /// <summary>
        /// simulateBlock runs the block and returns its ENO; monitorBlock refreshes the block
        /// without computing a new result, and simulate also calls it when EN is false.
        /// </summary>
        protected abstract bool simulateBlock(object instChild, pin_base parent);
        protected abstract void monitorBlock(object instChild, pin_base parent);

        /// <summary>
        /// Sealed so the array layout stays in step with getInstData: index 0 holds this class's
        /// data and index 1 the block's data. Next comes the EN neighbour's data if EN is connected
        /// and is not parent, then the ENO neighbour's data under the same rule.
        /// </summary>
        public sealed override void simulate(object instData, pin_base parent) {
            int p = 0;
            gate_en_eno_base_inst_data data = (gate_en_eno_base_inst_data)((object[])instData)[p++];
            object instChild = ((object[])instData)[p++];

            bool en;
            // An unconnected EN counts as true, so a block with nothing wired to EN always runs.
            if (pin_EN.Signal != null) {
                // The EN side is simulated first, unless the call came from it, so the value read
                // next is current. Example: a call arriving through ENO with EN wired reads EN's
                // data at index 2 and uses no ENO entry.
                if (pin_EN != parent)
                    pin_EN.Signal.simulate(((object[])instData)[p++], pin_EN);
                en = ((signal_bool)pin_EN.Signal).V;
            }
            else
                en = true;

            bool eno;
            // With EN false the block is not run: ENO is forced false and monitorBlock keeps the
            // block's state current.
            if (en) {
                eno = simulateBlock(instChild, parent);
            }
            else {
                eno = false;
                monitorBlock(instChild, parent);
            }
            data.eno = eno;

            // The computed ENO is placed on the ENO signal before propagating along it, so the
            // gates reached next read the new value.
            if (pin_ENO.Signal != null) {
                ((signal_bool)pin_ENO.Signal).V = eno;
                if (pin_ENO != parent)
                    pin_ENO.Signal.simulate(((object[])instData)[p++], pin_ENO);
            }

            // Status properties change only when the owning rung's owner has dispInstance set.
            if (Owner.Owner.dispInstance) {
                StatusLDEN = en;
                StatusLDENO = eno;
            }
        }

        /// <summary>
        /// Uses the same traversal and array layout as simulate, but the block is never run.
        /// </summary>
        public sealed override void monitor(object instData, pin_base parent) {
            int p = 0;
            gate_en_eno_base_inst_data data = (gate_en_eno_base_inst_data)((object[])instData)[p++];
            object instChild = ((object[])instData)[p++];

            bool en;
            if (pin_EN.Signal != null) {
                if (pin_EN != parent)
                    pin_EN.Signal.monitor(((object[])instData)[p++], pin_EN);
                en = ((signal_bool)pin_EN.Signal).V;
            }
            else
                en = true;

            // ENO is the value stored by the last simulate on this instance data, or false if
            // simulate has not yet run on it.
            bool eno = data.eno;
            monitorBlock(instChild, parent);
            if (pin_ENO.Signal != null) {
                ((signal_bool)pin_ENO.Signal).V = eno;
                if (pin_ENO != parent)
                    pin_ENO.Signal.monitor(((object[])instData)[p++], pin_ENO);
            }

            if (Owner.Owner.dispInstance) {
                StatusLDEN = en;
                StatusLDENO = eno;
            }
        }

        /// <summary>
        /// After the base gate's walk, the rung parse continues out through ENO and then through
        /// EN.
        /// </summary>
        public override void parseRung(pin_base pin, parseRungCallback fIn, parseRungCallback fOut, object data) {
            base.parseRung(pin, fIn, fOut, data);
            parseRungOut(pin_ENO, pin, fIn, fOut, data);
            parseRungOut(pin_EN, pin, fIn, fOut, data);
        }

        protected abstract object getInstDataBlock(pin_base parent);
        /// <summary>
        /// Counts two fixed slots plus one for each connected pin that is not parent, then fills
        /// them in the order simulate and monitor read them. Example: parent is EN and ENO is
        /// wired, giving a three-element array with the ENO neighbour's data at index 2.
        /// </summary>
        public sealed override object getInstData(pin_base parent) {
            int p = 2;
            if (pin_EN != parent && pin_EN.Signal != null)
                p++;
            if (pin_ENO != parent && pin_ENO.Signal != null)
                p++;

            object[] instData = new object[p];
            p = 0;
            instData[p++] = new gate_en_eno_base_inst_data();
            instData[p++] = getInstDataBlock(parent);

            if (pin_EN != parent && pin_EN.Signal != null) {
                instData[p++] = pin_EN.Signal.getInstData(pin_EN);
            }
            if (pin_ENO != parent && pin_ENO.Signal != null) {
                instData[p++] = pin_ENO.Signal.getInstData(pin_ENO);
            }
            return instData;
        }

        /// <summary>
        /// Stops the neighbours reached through both pins except parent, then clears the displayed
        /// EN/ENO state.
        /// </summary>
        public override void stopSim(pin_base parent) {
            if (pin_EN != parent && pin_EN.Signal != null)
                pin_EN.Signal.stopSim(pin_EN);
            if (pin_ENO != parent && pin_ENO.Signal != null)
                pin_ENO.Signal.stopSim(pin_ENO);
            StatusLDEN = StatusLDENO = false;
        }
    }
}
