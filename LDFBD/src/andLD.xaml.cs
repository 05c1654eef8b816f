/*
 * A user control that displays a logic_and element and raises PropertyChanged for its bindings.
 * Owner is null when it is built with the parameterless constructor.
 */
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace plcsim.LDFBD
{
  public partial class andLD : UserControl, INotifyPropertyChanged
  {
    logic_and owner;

    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public andLD()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Stores the element before loading the XAML.
    /// </summary>
    public andLD(logic_and Owner)
    {
      owner = Owner;
      this.InitializeComponent();
    }


    public logic_and Owner
    {
      get { return owner; }
    }




  }
}
