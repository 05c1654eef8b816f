/*
 * Defines the counter data type used by the counter gate. Each counter variable is a composite IO
 * that holds count data plus an embedded bool output. That bool is handed out wherever a bool is
 * asked for, and it is kept in step with the counter's name and with a related counter. Instance
 * data is an object array: slot 0 holds the count state and slot 1 belongs to the bit.
 */
using System;
using System.Text;
using DrasaRia.PLFile;
using plcsim;

namespace plcsim.LDFBD_Mitsubishi_TimerCounter
{
    public class datatype_counter : datatype
    {
        public datatype_counter(Main m)
            : base(m.Sim)
        {
            this.M = m;
        }
        public Main M { get; private set; }
        public override IO createIO(string name, pou Owner)
        {
            return new IO_counter(this, name, Owner);
        }
        /// <summary>
        /// A counter may be used where a bool is expected; getAlternateIO then returns its embedded
        /// output bit.
        /// </summary>
        public override bool canGetAlternateIO(datatype type)
        {
            if (type == Sim.Type_bool) return true;
            return base.canGetAlternateIO(type);
        }
        public override string TypeName
        {
            get { return "counter_m"; }
        }
        public override string Name
        {
            get { return M.Lng.GetString("Counter_m"); }
        }
    }

    public class IO_counter : IO
    {
        private IO_bool q;

        public IO_counter(datatype_counter Type, string Name, pou Owner)
            : base(Type, Name, Owner)
        {
            q = new IO_bool(Sim.Type_bool, Name, Owner);
            q.parent = this;
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(IO_counter_PropertyChanged);
        }
        public IO_counter(datatype_counter Type, string Name, dataArea Area, uint Nr)
            : base(Type, Name, Area, Nr)
        {
            q = new IO_bool(Sim.Type_bool, Name, Area, Nr);
            q.parent = this;
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(IO_counter_PropertyChanged);
            // Only this constructor sets up instance data at once. The owner-based one leaves
            // InstData unset, so clear leaves the count alone until initInstData runs.
            initInstData(0);
        }

        void IO_counter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                q.Name = Name;
            }
        }

        public IO_bool Q { get { return q; } }

        /// <summary>
        /// Only a real change goes further: the related counter's bit is set the same way, then
        /// references are told. Repeated scans with an unchanged Q send no notifications.
        /// </summary>
        public void setQval(bool value)
        {
            if (Q.Value != value)
            {
                Q.Value = value;
                if (RelatedIO is IO_counter) ((IO_counter)RelatedIO).setQval(value);
                referenceNotify(Reference_Reason.Changed);
            }
        }

        public override void IO_notify(IO instance, Reference_Reason reason)
        {
            base.IO_notify(instance, reason);
            // When the related counter's bit changes, relatedIOchanged copies its value into this
            // bit.
            if (relatedIO is IO_counter && instance == ((IO_counter)relatedIO).q) relatedIOchanged();
            if (reason == Reference_Reason.Changed)
            {
                if (instance == q ||
                    (relatedIO is IO_counter && instance == ((IO_counter)relatedIO).q))
                    OnPropertyChanged("DisplayAsOn");
            }
        }

        protected override void relatedIOchanged()
        {
            if (RelatedIO is IO_counter) q.Value = ((IO_counter)RelatedIO).q.Value;
        }

        public override bool DisplayAsOn { get { return q.DisplayAsOn; } }

        /// <summary>
        /// The embedded bit cannot be deleted apart from its counter; trying throws
        /// InvalidOperationException.
        /// </summary>
        public override void IO_deleted(IO instance)
        {
            if (instance == q) throw new InvalidOperationException();
        }

        public override IO getAlternateIO(datatype type)
        {
            if (type == Sim.Type_bool) return q;
            return base.getAlternateIO(type);
        }

        public override void initInstData(int index)
        {
            this.instIndex = index;
            InstData = new object[] { new gate_counter_inst_data(), null };
            q.initInstData(1);
        }
        public override void clear()
        {
            // Fresh data sets cv to 0 and last_in to false, so every gate sharing this counter
            // starts from zero.
            if (InstData != null) ((object[])InstData)[0] = new gate_counter_inst_data();
            q.Value = false;
            OnPropertyChanged("DisplayAsOn");
        }
    }
}
