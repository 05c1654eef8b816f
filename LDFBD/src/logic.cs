/*
 * Base for multi-input boolean blocks, with one output pin Dst and a list of input pins Src.
 * Traversal, save and stop calls fan out to every connected pin except the one the call arrived
 * from. That lets a network be walked from any pin without looping back. Instance data is a nested
 * object array. Subclasses index it in simulate and monitor with the same layout getInstData
 * builds here.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
namespace plcsim.LDFBD {
	public abstract class logic: gate {
		pin_bool dst;
		ObservableCollection<pin_bool> src = new ObservableCollection<pin_bool>();

		bool statusLDin;
		bool statusLDout;

		public logic(rung Owner, gate_type Type): base(Owner, Type) {
			dst = new pin_bool(this, pin_base.direction.output);
			// While loading, input pins come from "IN" entries in the file instead of the two
			// defaults.
			if (!Owner.IsLoading) {
				src.Add(new pin_bool(this, pin_base.direction.input));
				src.Add(new pin_bool(this, pin_base.direction.input));
			}
		}

		public pin_bool Dst { get { return dst; }
			set { if (dst!=value) { dst=value; OnPropertyChanged("Dst"); } } }
		public ObservableCollection<pin_bool> Src { get { return src; } }

		public bool StatusLDin {
			get { return statusLDin; }
			set { if (statusLDin!=value) { statusLDin=value; OnPropertyChanged("StatusLDin"); } }
		}
		public bool StatusLDout {
			get { return statusLDout; }
			set { if (statusLDout!=value) { statusLDout=value; OnPropertyChanged("StatusLDout"); } }
		}
		
		/// <summary>
		/// A block is never selected on its own: it goes when its inputs are deleted.
		/// </summary>
		public override void deleteLD() { }

		public override void setSelectionDragLD(FrameworkElement reference, double x1, double y1, double x2, double y2, pin_base parent) {
			foreach (pin_bool p in src)
				if (p.Signal!=null && p!=parent) p.Signal.setSelectionDragLD(reference, x1, y1, x2, y2, p);
			if (dst != parent && dst.Signal != null) dst.Signal.setSelectionDragLD(reference, x1, y1, x2, y2, dst);
		}

		public override void save(DrasaRia.PLFile.plfile_save file) {
			base.save(file);
			// Q comes first, then one IN per input. load appends IN pins in file order, so Src
			// order survives a round trip.
			file.writeId("Q"); dst.save(file);
			foreach (pin_bool p in src) { file.writeId("IN"); p.save(file); }
		}
		
		public override bool load(string prop, DrasaRia.PLFile.plfile_load file) {
			switch (prop) {
				case "Q": dst.load(file); return true;
				case "IN": {
					pin_bool p = new pin_bool(this, pin_base.direction.input);
					src.Add(p);
					p.load(file);
					return true; }
				default: return base.load(prop, file);
			}
		}
		
		public override object getInstData(pin_base parent) {
			int cnt = Src.Count;
			// Slots 0..cnt-1 hold the inputs and slot cnt the output. Reached from Dst, the output
			// slot is left out: with two inputs, reached from Dst gives length 2, and reached from
			// an input gives length 3 with that input's slot null.
			object[] res = new object[Dst==parent? cnt: cnt+1];
			
			for (int I=0; I<cnt; I++)
				if (Src[I]!=parent && Src[I].Signal!=null) res[I] = Src[I].Signal.getInstData(Src[I]);
			if (Dst != parent && Dst.Signal != null) res[cnt] = Dst.Signal.getInstData(Dst);
			return res;
		}
		
		public override void stopSim(pin_base parent) {
			int cnt = Src.Count;
			
			for (int I=0; I<cnt; I++)
				if (Src[I]!=parent && Src[I].Signal!=null) Src[I].Signal.stopSim(Src[I]);
			if (Dst != parent && Dst.Signal != null) Dst.Signal.stopSim(Dst);
			// Clears this block's displayed power flow after its neighbours are stopped.
			StatusLDin = StatusLDout = false;
		}

		public override void parseRung(pin_base pin, parseRungCallback fIn, parseRungCallback fOut, object data) {
			base.parseRung(pin, fIn, fOut, data);
			// Every pin, the output first, is handed to parseRungOut with the pin the parse came
			// from.
			parseRungOut(dst, pin, fIn, fOut, data);
			foreach (pin_bool p in src) parseRungOut(p, pin, fIn, fOut, data);
		}
	}
}
