/*
 * A WPF user control that holds one signal_bool, exposes it through a read-only property and
 * implements INotifyPropertyChanged so bindings can be told when properties change.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using plcsim;
namespace plcsim.LDFBD
{
    /// <summary>
    /// Interaction logic for topSignalLD.xaml
    /// </summary>
    public partial class topSignalLD : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, because only the other
        /// constructor assigns it.
        /// </summary>
        signal_bool signal;
        public topSignalLD()
        {
            InitializeComponent();
        }
        public topSignalLD(signal_bool Signal)
        {
            // Assigned before InitializeComponent, so the signal is already set while the XAML
            // content is built.
            signal = Signal;
            InitializeComponent();
        }
        public signal_bool Signal
        {
            get { return signal; }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The event is null when nothing has subscribed, so the check skips raising it.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
