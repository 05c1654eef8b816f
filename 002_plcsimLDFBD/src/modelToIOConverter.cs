using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using DrasaRia.PLFile.wordAPI;

namespace plcsim.LDFBD {
	/// <summary>
	/// Shows the IO of a block's IOref_int in an IOeditCtrl; an IO edited there goes back into the
	/// reference's R.
	/// </summary>
	public class modelToIOConverter : MarkupExtension, IValueConverter {
		IOref_int reference;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			reference = value as IOref_int;
			return reference == null ? null : reference.R;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			if (reference != null) reference.R = (IO_int)value;
			return reference;
		}
	}
}
