using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using DrasaRia.PLFile.wordAPI;

namespace plcsim.LDFBD {
	/// <summary>
	/// Shows the IO of a block's IOref_int in an IOeditCtrl, which sets an edited IO into that
	/// reference's R itself. It holds no state: a Binding in a DataTemplate, and so this converter,
	/// is shared by every item.
	/// </summary>
	public class modelToIOConverter : MarkupExtension, IValueConverter {
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			IOref_int reference = value as IOref_int;
			return reference == null ? null : reference.R;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
