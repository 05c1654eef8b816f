// Does the host's part and no more: starts the host stand-in with the parts, makes a new file and
// shows what the parts registered and the program the file holds.
using System;
using System.IO;
using DrasaRia.PLFile;
using plcsim;
using plcsim.LDFBD;

PLCsim sim = new PLCsim(IntPtr.Zero);
sim.initLang();
sim.Init("HWC_DIO { 16 } LDFBD { } LDFBD_Analog_base_EN { } LDFBD_Compare { } LDFBD_INCDEC { } LDFBD_Mitsubishi { } LDFBD_Mitsubishi_TimerCounter { } LDFBD_TRIG { } "
	+ "Transfer_Mitsubishi { } Transfer_Mitsubishi_TimerCounter { }");
sim.fileNew();

foreach (PLCsimPlugin p in sim.Plugins) Console.WriteLine("plug-in      " + p.GetType().FullName);
foreach (HWmodule_type t in sim.HWmodule_types) Console.WriteLine("module type  " + t.TypeId);
foreach (lang_type t in sim.Language_types) Console.WriteLine("language     " + t.Id + ": " + t.Name);
foreach (datatype t in sim.Datatypes) Console.WriteLine("data type    " + t.TypeName + ": " + t.Name);
Console.WriteLine("transfer     " + sim.Current_transferRoutine.GetType().FullName);

// The new file's program. Its gates and its scan need WPF (each gate makes its view, and the scan
// reads the editor), which does not run here; the rungs and their comments do.
ldfbd prg = (ldfbd)sim.Program.Lang;
prg.Rungs[0].Comment = "pump control";
prg.Rungs.Add(new rung(prg) { Comment = "alarms" });
StringWriter w = new StringWriter();
prg.save(new plfile_save(w));
Console.WriteLine("program " + sim.Program.Name + " saved:");
Console.Write(w);
