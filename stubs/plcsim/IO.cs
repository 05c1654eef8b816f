// Stand-in: the simulator host's data types and IO (variables and physical addresses).
using System;
using System.Collections.Generic;
using DrasaRia.PLFile;

namespace plcsim {
	public enum dataArea { I, Q, PLC_Timer_M, PLC_Counter_, PLC_Integer_D, PLC_Integer_K }

	public enum Reference_Reason { Changed, changeDescription }

	public interface IO_reference {
		void IO_deleted(IO instance);
		void IO_notify(IO instance, Reference_Reason reason);
	}

	public class InvalidDatatypeException : Exception {
		public InvalidDatatypeException(datatype expected, datatype found)
			: base(string.Format("Data type {0} expected, {1} found", expected.TypeName, found.TypeName)) { }
	}

	public abstract class datatype : PLCsimItem {
		public datatype(PLCsim Sim) : base(Sim) { }

		public abstract string TypeName { get; }
		public virtual string Name { get { return TypeName; } }
		public abstract IO createIO(string name, pou Owner);

		/// <summary>
		/// Whether an IO of this type can stand in where the given type is wanted.
		/// </summary>
		public virtual bool canGetAlternateIO(datatype type) { return false; }
	}

	/// <summary>
	/// The host's own BOOL and INT.
	/// </summary>
	class datatype_plain : datatype {
		readonly string typeName;
		readonly Type ioClass;

		public datatype_plain(PLCsim Sim, string TypeName, Type IOclass) : base(Sim) { typeName = TypeName; ioClass = IOclass; }

		public override string TypeName { get { return typeName; } }

		public override IO createIO(string name, pou Owner) {
			return (IO)Activator.CreateInstance(ioClass, this, name, Owner);
		}
	}

	public class IO : PLCsimItem, IO_reference {
		readonly datatype type;
		readonly pou owner;
		readonly dataArea area;
		readonly uint nr;
		string name;
		readonly List<IO_reference> references = new List<IO_reference>();

		/// <summary>
		/// The composite IO this one is part of (a timer's Q bit); it hears this IO's notices.
		/// </summary>
		public IO parent;
		protected IO relatedIO;
		protected int instIndex;

		public IO(datatype Type, string Name, pou Owner) : base(Type.Sim) {
			type = Type; name = Name; owner = Owner;
		}

		public IO(datatype Type, string Name, dataArea Area, uint Nr) : base(Type.Sim) {
			type = Type; name = Name; area = Area; nr = Nr;
		}

		public datatype Type { get { return type; } }
		public pou Owner { get { return owner; } }
		public dataArea Area { get { return area; } }
		public uint Nr { get { return nr; } }
		public List<IO_reference> References { get { return references; } }

		public string Name {
			get { return name; }
			set {
				if (name != value) {
					name = value;
					OnPropertyChanged("Name");
					referenceNotify(Reference_Reason.changeDescription);
				}
			}
		}

		/// <summary>
		/// The IO this one mirrors; this one hears its notices.
		/// </summary>
		public IO RelatedIO {
			get { return relatedIO; }
			set {
				if (relatedIO != value) {
					if (relatedIO != null) relatedIO.References.Remove(this);
					relatedIO = value;
					if (relatedIO != null) relatedIO.References.Add(this);
					relatedIOchanged();
					OnPropertyChanged("RelatedIO");
				}
			}
		}

		protected virtual void relatedIOchanged() { }

		/// <summary>
		/// Tells every reference, and the parent and its references, with this IO as instance.
		/// </summary>
		public void referenceNotify(Reference_Reason reason) {
			notify(this, reason);
		}

		void notify(IO instance, Reference_Reason reason) {
			foreach (IO_reference r in references.ToArray()) r.IO_notify(instance, reason);
			if (parent != null) {
				parent.IO_notify(instance, reason);
				parent.notify(instance, reason);
			}
		}

		public virtual void IO_notify(IO instance, Reference_Reason reason) { }

		public virtual void IO_deleted(IO instance) {
			if (instance == relatedIO) RelatedIO = null;
		}

		public virtual bool DisplayAsOn { get { return false; } }

		public virtual IO getAlternateIO(datatype type) {
			throw new InvalidDatatypeException(type, Type);
		}

		/// <summary>
		/// Instance data of a run, given at its start; index is the variable's place.
		/// </summary>
		public object InstData { get; set; }

		public virtual void initInstData(int index) {
			instIndex = index;
			InstData = null;
		}

		public virtual void clear() { }

		public void saveRef(plfile_save file) {
			file.writeString(name);
		}
	}

	public class IO_bool : IO {
		bool value;

		public IO_bool(datatype Type, string Name, pou Owner) : base(Type, Name, Owner) { }
		public IO_bool(datatype Type, string Name, dataArea Area, uint Nr) : base(Type, Name, Area, Nr) { }

		public bool Value {
			get { return value; }
			set {
				if (this.value != value) {
					this.value = value;
					OnPropertyChanged("Value");
					OnPropertyChanged("DisplayAsOn");
					referenceNotify(Reference_Reason.Changed);
				}
			}
		}

		public override bool DisplayAsOn { get { return value; } }
	}

	public class IO_int : IO {
		short value;

		public IO_int(datatype Type, string Name, pou Owner) : base(Type, Name, Owner) { }
		public IO_int(datatype Type, string Name, dataArea Area, uint Nr) : base(Type, Name, Area, Nr) { }

		public short Value {
			get { return value; }
			set {
				if (this.value != value) {
					this.value = value;
					OnPropertyChanged("Value");
					referenceNotify(Reference_Reason.Changed);
				}
			}
		}
	}

	/// <summary>
	/// A part's source of physical addresses the host does not have itself.
	/// </summary>
	public class physicalIOgenerator : PLCsimItem {
		public physicalIOgenerator(PLCsim Sim) : base(Sim) { }

		public virtual bool reservedName(string name) { return false; }
		public virtual IO getIO(string name) { return null; }
		public virtual IO getIO(datatype type, dataArea area, uint nr) { return null; }
		public virtual IO getIO(datatype type, dataArea area) { return null; }
		public virtual void resetUnusedPhysical() { }
		public virtual void stopSim() { }
	}
}
