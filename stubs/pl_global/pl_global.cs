// Stand-in: the native application that embeds the simulator through part 009. It is compiled
// into 009's assembly, as the native side there creates the internal wrapper. Per native object
// it keeps the config strings (a string read is handed out under the object's lock until the
// unlock call), its answers to the close questions, and the last run-mode request.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using plcsim;

public struct object_global_plcsim {
	public bool allowClose, notifyClose;
	/// <summary>
	/// The last run-mode request: 0 none, 1 run, 2 not run.
	/// </summary>
	public int runRequest;
}

public static unsafe class Module1 {
	class native {
		public readonly Dictionary<string, string> config = new Dictionary<string, string>();
		public IntPtr handedOut;
	}

	static readonly Dictionary<IntPtr, native> objects = new Dictionary<IntPtr, native>();

	public static object_global_plcsim* object_global_plcsim_create() {
		object_global_plcsim* o = (object_global_plcsim*)Marshal.AllocHGlobal(sizeof(object_global_plcsim));
		*o = new object_global_plcsim { allowClose = true, notifyClose = true };
		lock (objects) objects.Add((IntPtr)o, new native());
		return o;
	}

	/// <summary>
	/// Starts the simulator for the object: the parts named in init, in the parent window.
	/// </summary>
	public static PLCsim object_global_plcsim_start(object_global_plcsim* owner, string init, IntPtr parentWindow) {
		return new pl_global_plcsim.wrapper(owner, init, parentWindow);
	}

	static native of(object_global_plcsim* owner) {
		lock (objects) return objects[(IntPtr)owner];
	}

	public static bool object_global_plcsim_allowClose(object_global_plcsim* owner) { return owner->allowClose; }
	public static bool object_global_plcsim_notifyClose(object_global_plcsim* owner) { return owner->notifyClose; }

	public static void object_global_plcsim_trySetRunMode(object_global_plcsim* owner, bool run) {
		owner->runRequest = run ? 1 : 2;
	}

	public static void object_global_plcsim_set_config_string(object_global_plcsim* owner, char* key, char* value) {
		native n = of(owner);
		lock (n) n.config[new string(key)] = new string(value);
	}

	/// <summary>
	/// Locks the object and hands out a copy of the value (null where there is none) until
	/// object_global_plcsim_get_config_string_unlock.
	/// </summary>
	public static char* object_global_plcsim_get_config_string(object_global_plcsim* owner, char* key) {
		native n = of(owner);
		Monitor.Enter(n);
		string value;
		n.handedOut = n.config.TryGetValue(new string(key), out value) ? Marshal.StringToHGlobalUni(value) : IntPtr.Zero;
		return (char*)n.handedOut;
	}

	public static void object_global_plcsim_get_config_string_unlock(object_global_plcsim* owner) {
		native n = of(owner);
		if (n.handedOut != IntPtr.Zero) Marshal.FreeHGlobal(n.handedOut);
		n.handedOut = IntPtr.Zero;
		Monitor.Exit(n);
	}
}
