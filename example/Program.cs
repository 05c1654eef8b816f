// Does the host's part and no more: starts the host stand-in with the parts and shows what they
// registered.
using System;
using plcsim;

PLCsim sim = new PLCsim(IntPtr.Zero);
sim.initLang();
sim.Init("HWC_DIO { 16 }");
sim.fileNew();

foreach (PLCsimPlugin p in sim.Plugins) Console.WriteLine("plug-in      " + p.GetType().FullName);
foreach (HWmodule_type t in sim.HWmodule_types) Console.WriteLine("module type  " + t.TypeId);
