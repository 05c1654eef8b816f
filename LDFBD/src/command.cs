/*
 * Base for editor commands. Each one keeps its Editor and two notifying flags, Enable and Press,
 * for bound controls. Subclasses must implement Click and may override updateTool.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace plcsim.LDFBD
{
  public abstract class command : INotifyPropertyChanged
  {
    bool enable;
    bool press;
    protected Editor owner;

    public command(Editor Owner)
    {
      owner = Owner;
    }

    public bool Enable
    {
      get { return enable; }
      set
      {
        // Notifies only on a real change, so setting the same value again raises nothing.
        if (enable != value)
        {
          enable = value;
          OnPropertyChanged("Enable");
        }
      }
    }

    public bool Press
    {
      get { return press; }
      set
      {
        if (press != value)
        {
          press = value;
          OnPropertyChanged("Press");
        }
      }
    }

    public Editor Owner
    {
      get { return owner; }
    }

    public abstract void Click();

    /// <summary>
    /// Does nothing by default; subclasses may override it to refresh their state.
    /// </summary>
    public virtual void updateTool()
    {

    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
