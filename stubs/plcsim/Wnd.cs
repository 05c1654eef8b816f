// Stand-in: the simulator host's windows and controls that the parts build on. WPF; it does not
// run on this machine and is checked by reading.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DrasaRia.PLFile.wordAPI;

namespace plcsim {
	/// <summary>
	/// The host's main window, as far as the parts use it.
	/// </summary>
	public class mainWnd {
		/// <summary>
		/// Merges a part's resource dictionary into the application once.
		/// </summary>
		public void MergeResourceDictionary(string uri) {
			if (Application.Current == null) return;
			Uri source = new Uri(uri, UriKind.Relative);
			foreach (ResourceDictionary d in Application.Current.Resources.MergedDictionaries)
				if (d.Source == source) return;
			Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = source });
		}
	}

	/// <summary>
	/// A language's editor: the host shows it with its view menu and tool window.
	/// </summary>
	public class editWnd : UserControl, INotifyPropertyChanged {
		protected ObservableCollection<MenuItem> viewMenu = new ObservableCollection<MenuItem>();

		public editWnd() { }
		public editWnd(PLCsim Sim) { this.Sim = Sim; }

		public PLCsim Sim { get; private set; }
		public ObservableCollection<MenuItem> ViewMenu { get { return viewMenu; } }
		public virtual toolWnd ToolWnd { get { return null; } }

		public virtual void print() {
			PrintDialog dialog = new PrintDialog();
			if (dialog.ShowDialog() != true) return;
			Sim.printing = true;
			try { dialog.PrintVisual(this, Sim.Program != null ? Sim.Program.Name : ""); }
			finally { Sim.printing = false; }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName) {
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// An editor's tool window.
	/// </summary>
	public class toolWnd : UserControl {
		public virtual void updateTools() { }
	}

	/// <summary>
	/// Shows the bound IO's name; while IsEditing a text box takes a new name, which is resolved
	/// like a name in a file and set back through the binding, or, where the bound source is an
	/// IOref_int, into that reference's R (the control follows that reference's changes).
	/// </summary>
	public class IOeditCtrl : UserControl {
		public static readonly DependencyProperty IOProperty = DependencyProperty.Register(
			"IO", typeof(IO), typeof(IOeditCtrl), new PropertyMetadata(null, (d, e) => { ((IOeditCtrl)d).followRef(); ((IOeditCtrl)d).showName(); }));

		readonly TextBlock text = new TextBlock();
		readonly TextBox edit = new TextBox { Visibility = Visibility.Collapsed, MinWidth = 40 };
		PLCsim shownSim;
		IOref_int shownRef;
		bool focusOnLoad;

		public IOeditCtrl() {
			Grid g = new Grid();
			g.Children.Add(text);
			g.Children.Add(edit);
			Content = g;
			text.MouseLeftButtonDown += (s, e) => { if (e.ClickCount > 1) { IsEditing = true; e.Handled = true; } };
			Loaded += (s, e) => {
				followRef();
				if (focusOnLoad) { focusOnLoad = false; focusEdit(); }
			};
			edit.LostFocus += (s, e) => commit();
			edit.KeyDown += (s, e) => {
				if (e.Key == Key.Return) commit();
				else if (e.Key == Key.Escape) IsEditing = false;
			};
		}

		public IO IO {
			get { return (IO)GetValue(IOProperty); }
			set { SetValue(IOProperty, value); }
		}

		public bool IsEditing {
			get { return edit.Visibility == Visibility.Visible; }
			set {
				edit.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				text.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
				if (value) { edit.Text = text.Text; if (IsLoaded) focusEdit(); }
				focusOnLoad = value && !IsLoaded;
			}
		}

		void focusEdit() {
			edit.Focus();
			edit.SelectAll();
		}

		PLCsim sim {
			get {
				if (IO != null) return IO.Sim;
				for (DependencyObject d = this; d != null; d = VisualTreeHelper.GetParent(d))
					if (d is editWnd) return ((editWnd)d).Sim;
				return null;
			}
		}

		void showName() {
			PLCsim s = sim;
			if (s != shownSim) {
				if (shownSim != null) shownSim.PropertyChanged -= simChanged;
				if ((shownSim = s) != null) shownSim.PropertyChanged += simChanged;
			}
			IO io = IO;
			text.Text = io == null ? "??" : s.ShowPhysicalIOName && io.RelatedIO != null ? io.RelatedIO.Name : io.Name;
		}

		void simChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "ShowPhysicalIOName") showName();
		}

		/// <summary>
		/// The IOref_int the binding shows: the resolved source's property, or the data item where
		/// the path is empty.
		/// </summary>
		static IOref_int boundRef(BindingExpression be) {
			if (be == null) return null;
			if (be.ResolvedSource != null && be.ResolvedSourcePropertyName != null)
				return be.ResolvedSource.GetType().GetProperty(be.ResolvedSourcePropertyName).GetValue(be.ResolvedSource, null) as IOref_int;
			return be.DataItem as IOref_int;
		}

		/// <summary>
		/// Follows the changes of the shown reference's R, such as a block's load setting it after
		/// its view was bound.
		/// </summary>
		void followRef() {
			IOref_int r = boundRef(GetBindingExpression(IOProperty));
			if (r == shownRef) return;
			if (shownRef != null) shownRef.PropertyChanged -= refChanged;
			if ((shownRef = r) != null) shownRef.PropertyChanged += refChanged;
			refChanged(null, null);
		}

		void refChanged(object sender, PropertyChangedEventArgs e) {
			BindingExpression be = GetBindingExpression(IOProperty);
			if (be != null) be.UpdateTarget();
		}

		/// <summary>
		/// The wanted type comes from the bound IO, else from the bound property.
		/// </summary>
		datatype wantedType(PLCsim s, BindingExpression be) {
			if (IO != null) return IO.Type;
			Type t = null;
			if (be != null && be.ResolvedSource != null && be.ResolvedSourcePropertyName != null)
				t = be.ResolvedSource.GetType().GetProperty(be.ResolvedSourcePropertyName).PropertyType;
			if (t == typeof(IO_bool)) return s.Type_bool;
			if (t == typeof(IO_int) || t == typeof(IOref_int)) return s.Type_int;
			return null;
		}

		void commit() {
			if (!IsEditing) return;
			IsEditing = false;
			PLCsim s = sim;
			if (s == null || s.PrintOrRun) { showName(); return; }
			try {
				BindingExpression be = GetBindingExpression(IOProperty);
				IOref_int r = boundRef(be);
				IO io = edit.Text.Trim() == "" ? null : s.findIO(r != null ? s.Type_int : wantedType(s, be), edit.Text.Trim(), null);
				if (io == null && edit.Text.Trim() != "") throw new ArgumentException(s.Lng.GetString("Err_LoadUnknown") + " " + edit.Text);
				if (r != null) r.R = (IO_int)io;
				else {
					SetCurrentValue(IOProperty, io);
					if (be != null) be.UpdateSource();
				}
			}
			catch (Exception e) {
				s.DisplayException(e);
			}
			showName();
		}
	}

	/// <summary>
	/// Looks up the key given as parameter in the bound LngInfo.
	/// </summary>
	public class LngConv : IValueConverter {
		public static Binding GetBinding(object source, string path, string key) {
			return new Binding(path) { Source = source, Converter = new LngConv(), ConverterParameter = key };
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			LngInfo lng = value as LngInfo;
			return lng == null ? parameter : lng.GetString((string)parameter);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
