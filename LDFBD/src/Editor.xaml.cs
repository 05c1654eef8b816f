/*
 * Edits the rungs of an ldfbd program. The constructor binds the program's rung collection as the
 * data context, creates the six command groups, lets each plugin edit extension begin editing,
 * then builds the view menu. Mode menu items write the plugin's view or comment mode and call
 * UpdateViewMenu, which resyncs the check marks and calls ForceRecalc; that method waits on a
 * worker thread, then on the dispatcher adds a placeholder rung and removes it in a later
 * dispatcher call. Mouse handlers on each rung run a none/init/drag state machine and pass the
 * drag rectangle to that rung. SelectedRung keeps the Selected flag on at most one rung set
 * through it and refreshes the tool window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;

namespace plcsim.LDFBD
{
  public partial class Editor : editWnd
  {
    /// <summary>
    /// Backing field for LdColorLogic; its setter raises PropertyChanged only when the value really
    /// changes.
    /// </summary>
    private bool ldColorLogic;

    ldfbd prg;
    rung selectedRung;

    toolWndLD toolLD;

    #region cmds
    command_group_bitlogic cm_bitlogic;
    command_group_timer cm_timer;
    command_group_counter cm_counter;
    command_group_compare cm_compare;
    command_group_mathematic cm_mathematic;
    command_group_register cm_register;

    #endregion

    /// <summary>
    /// Only loads the XAML. prg, toolLD and the command groups stay null, so any member that reads
    /// them would throw on an editor built this way.
    /// </summary>
    public Editor()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Order matters: the base receives Prg.Sim, and the command groups exist before the extensions
    /// run, so beginEdit can reach the Cm_* properties. prg is assigned only after the extensions,
    /// so Prg still returns null inside beginEdit.
    /// </summary>
    public Editor(ldfbd Prg)
      : base(Prg.Sim)
    {
      InitializeComponent();

      Sim.Wnd.MergeResourceDictionary("/LDFBD;component/resources.xaml");

      cm_bitlogic   = new command_group_bitlogic(this);
      cm_timer      = new command_group_timer(this);
      cm_counter    = new command_group_counter(this);
      cm_compare    = new command_group_compare(this);
      cm_mathematic = new command_group_mathematic(this);
      cm_register   = new command_group_register(this);

      foreach (ldfbd_edit_extension extension in Prg.Plugin.Edit_extensions)
      {
        extension.beginEdit(this);
      }


      DataContext = Prg.Rungs;

      toolLD = new toolWndLD(this);

      prg = Prg;

      // The menu items read Owner.Prg.Plugin in their constructors, so they must be built after
      // prg is assigned above.
      viewMenu.Add(new viewMenuItemShowPhysicalIOName(this));
      viewMenu.Add(ViewMenuItemLD = new viewMenuItemLD(this));
      viewMenu.Add(ViewMenuItemLD_IL = new viewMenuItemLD_IL(this));
      viewMenu.Add(ViewMenuItemCommentTop = new viewMenuItemCommentTop(this));
      viewMenu.Add(ViewMenuItemCommentRight = new viewMenuItemCommentRight(this));
      viewMenu.Add(ViewMenuItemCommentNone = new viewMenuItemCommentNone(this));

      viewMenu.Add(new viewMenuCollapseAll(this));
      viewMenu.Add(new viewMenuUnCollapseAll(this));




    }

    #region force_recalc

    /// <summary>
    /// Second half of the recalculation: removes the placeholder rung that the overload below
    /// added.
    /// </summary>
    void doForceRecalc(rung remove)
    {
      Prg.Rungs.Remove(remove);
    }

    /// <summary>
    /// Adds an empty rung and queues its removal through BeginInvoke. The add and the remove
    /// therefore run as separate dispatcher operations, and bound views get an add notification and
    /// later a remove notification.
    /// </summary>
    void doForceRecalc()
    {
      rung r = new rung(Prg);
      Prg.Rungs.Add(r);
      Dispatcher.BeginInvoke(new Action<rung>(doForceRecalc), r);
    }

    void delayForceRecalc()
    {
      // Runs on the worker thread, so it blocks only that thread for 300 ms. It then marshals back
      // to the dispatcher, because Prg.Rungs is changed only there.
      Thread.Sleep(300);
      Dispatcher.BeginInvoke(new Action(doForceRecalc));
    }

    /// <summary>
    /// Returns at once. Each call starts its own thread, so two quick calls give two add/remove
    /// pairs, each about 300 ms after its own call.
    /// </summary>
    public void ForceRecalc()
    {
      Thread t = new Thread(delayForceRecalc);
      t.Start();
    }

    #endregion force_recalc

    #region view_menu

    public viewMenuItemLD ViewMenuItemLD { get; set; }
    public viewMenuItemLD_IL ViewMenuItemLD_IL { get; set; }
    public viewMenuItemCommentNone ViewMenuItemCommentNone { get; set; }
    public viewMenuItemCommentTop ViewMenuItemCommentTop { get; set; }
    public viewMenuItemCommentRight ViewMenuItemCommentRight { get; set; }

    /// <summary>
    /// Each item is checked only when its enum value equals the plugin's current mode, so exactly
    /// one view item and one comment item end up checked. The mode items call this after changing
    /// the mode, because they never set IsChecked themselves.
    /// </summary>
    public void UpdateViewMenu()
    {
      ViewMenuItemLD.IsChecked = prg.Plugin.ViewMode == viewModes.LD;
      ViewMenuItemLD_IL.IsChecked = prg.Plugin.ViewMode == viewModes.LD_IL;

      ViewMenuItemCommentNone.IsChecked = prg.Plugin.ViewCommentMode == viewCommentModes.None;
      ViewMenuItemCommentTop.IsChecked = prg.Plugin.ViewCommentMode == viewCommentModes.Top;
      ViewMenuItemCommentRight.IsChecked = prg.Plugin.ViewCommentMode == viewCommentModes.Right;

      ForceRecalc();
    }

    /// <summary>
    /// Checked while the host shows physical IO names; a click toggles that setting.
    /// </summary>
    public class viewMenuItemShowPhysicalIOName : MenuItem
    {
      private Editor owner;
      public viewMenuItemShowPhysicalIOName(Editor Owner)
      {
        owner = Owner;
        // The header comes from the plugin's language binding. IsChecked follows Sim one way, so
        // the check mark also updates when the setting changes elsewhere.
        SetBinding(HeaderProperty, LngConv.GetBinding(Owner.Prg.Plugin, "Lng", "ShowPhysicalIOName"));
        SetBinding(IsCheckedProperty, new System.Windows.Data.Binding("ShowPhysicalIOName") { Source = Owner.Sim, Mode = System.Windows.Data.BindingMode.OneWay });
      }

      protected override void OnClick()
      {
        base.OnClick();
        // As in every handler here, errors go to Sim.DisplayException instead of escaping the
        // click.
        try
        {
          // Flips the setting on Sim and lets the one-way binding update the check mark.
          owner.prg.Sim.ShowPhysicalIOName = !owner.prg.Sim.ShowPhysicalIOName;
        }
        catch (Exception e)
        { owner.prg.Sim.DisplayException(e); }
      }
    }

    public class viewMenuItemCommentNone : MenuItem
    {
      private Editor owner;
      public viewMenuItemCommentNone(Editor Owner)
      {
        owner = Owner;
        SetBinding(HeaderProperty, LngConv.GetBinding(Owner.Prg.Plugin, "Lng", "ShowCommentNone"));
      }

      protected override void OnClick()
      {
        base.OnClick();
        try
        {
          // Writes the mode and then resyncs all the check marks through UpdateViewMenu.
          owner.prg.Plugin.ViewCommentMode = viewCommentModes.None;
          owner.UpdateViewMenu();
        }
        catch (Exception e)
        { owner.prg.Sim.DisplayException(e); }
      }
    }

    public class viewMenuItemCommentTop : MenuItem
    {
      private Editor owner;
      public viewMenuItemCommentTop(Editor Owner)
      {
        owner = Owner;
        SetBinding(HeaderProperty, LngConv.GetBinding(Owner.Prg.Plugin, "Lng", "ShowCommentTop"));
      }

      protected override void OnClick()
      {
        base.OnClick();
        try
        {
          owner.prg.Plugin.ViewCommentMode = viewCommentModes.Top;
          owner.UpdateViewMenu();
        }
        catch (Exception e)
        { owner.prg.Sim.DisplayException(e); }
      }
    }

    public class viewMenuItemCommentRight : MenuItem
    {
      private Editor owner;
      public viewMenuItemCommentRight(Editor Owner)
      {
        owner = Owner;
        SetBinding(HeaderProperty, LngConv.GetBinding(Owner.Prg.Plugin, "Lng", "ShowCommentRight"));
      }



      protected override void OnClick()
      {
        base.OnClick();
        try
        {
          owner.prg.Plugin.ViewCommentMode = viewCommentModes.Right;
          owner.UpdateViewMenu();
        }
        catch (Exception e)
        { owner.prg.Sim.DisplayException(e); }
      }
    }



    public class viewMenuItemLD : MenuItem
    {
      private Editor owner;
      public viewMenuItemLD(Editor Owner)
      {
        owner = Owner;
        SetBinding(HeaderProperty, LngConv.GetBinding(Owner.Prg.Plugin, "Lng", "ShowLD"));
      }

      protected override void OnClick()
      {
        base.OnClick();
        try
        {
          // Same pattern for the view mode: set the mode, then let UpdateViewMenu check this item
          // and uncheck LD_IL.
          owner.prg.Plugin.ViewMode = viewModes.LD;
          owner.UpdateViewMenu();
        }
        catch (Exception e)
        { owner.prg.Sim.DisplayException(e); }
      }
    }

    public class viewMenuItemLD_IL : MenuItem
    {
      private Editor owner;
      public viewMenuItemLD_IL(Editor Owner)
      {
        owner = Owner;
        SetBinding(HeaderProperty, LngConv.GetBinding(Owner.Prg.Plugin, "Lng", "ShowLDIL"));
      }

      protected override void OnClick()
      {
        base.OnClick();
        try
        {
          owner.prg.Plugin.ViewMode = viewModes.LD_IL;
          owner.UpdateViewMenu();
        }
        catch (Exception e)
        { owner.prg.Sim.DisplayException(e); }
      }
    }

    public class viewMenuCollapseAll : MenuItem
    {
      private Editor owner;
      public viewMenuCollapseAll(Editor Owner)
      {
        owner = Owner;
        SetBinding(HeaderProperty, LngConv.GetBinding(Owner.Prg.Plugin, "Lng", "HideAll"));
      }


      protected override void OnClick()
      {
        base.OnClick();
        try
        {
          // Sets Collapsed on every rung. Unlike the mode items, this calls neither UpdateViewMenu
          // nor ForceRecalc.
          foreach (rung r in owner.prg.Rungs)
            r.Collapsed = true;
        }
        catch (Exception e)
        { owner.prg.Sim.DisplayException(e); }
      }
    }
    public class viewMenuUnCollapseAll : MenuItem
    {
      private Editor owner;
      public viewMenuUnCollapseAll(Editor Owner)
      {
        owner = Owner;
        SetBinding(HeaderProperty, LngConv.GetBinding(Owner.Prg.Plugin, "Lng", "ShowAll"));
      }


      protected override void OnClick()
      {
        base.OnClick();
        try
        {
          foreach (rung r in owner.prg.Rungs)
            r.Collapsed = false;
        }
        catch (Exception e)
        { owner.prg.Sim.DisplayException(e); }
      }
    }

    #endregion view_menu

    public bool LdColorLogic
    {
      get { return ldColorLogic; }
      set
      {
        if (ldColorLogic != value)
        {
          ldColorLogic = value;
          OnPropertyChanged("LdColorLogic");
        }
      }
    }

    public ldfbd Prg
    {
      get { return prg; }
    }

    /// <summary>
    /// Before switching, clears the old rung's Selected flag and its LD selection. Assigning the
    /// same rung again does nothing; assigning null deselects and still refreshes the tools.
    /// </summary>
    public rung SelectedRung
    {
      get { return selectedRung; }
      set
      {
        if (selectedRung != value)
        {
          if (selectedRung != null)
          {
            selectedRung.Selected = false;
            selectedRung.clearSelectionLD();
          }
          selectedRung = value;
          if (value != null)
            value.Selected = true;
          OnPropertyChanged("SelectedRung");
          // ToolWnd returns toolLD, which therefore must exist before any selection change.
          ToolWnd.updateTools();
        }
      }
    }

    public override toolWnd ToolWnd
    {
      get { return toolLD; }
    }

    #region CM properties
    public command_group_bitlogic Cm_bitlogic
    {
      get { return cm_bitlogic; }
    }
    public command_group_timer Cm_timer
    {
      get { return cm_timer; }
    }
    public command_group_counter Cm_counter
    {
      get { return cm_counter; }
    }
    public command_group_compare Cm_compare
    {
      get { return cm_compare; }
    }
    public command_group_mathematic Cm_mathematic
    {
      get { return cm_mathematic; }
    }
    public command_group_register Cm_register
    {
      get { return cm_register; }
    }
    #endregion CM properties

    #region selection

    private void rungList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {

      // Takes the first added rung. A change that only removes items yields null, which clears the
      // previous rung through the setter.
      SelectedRung = e.AddedItems.Count > 0 ? (rung)e.AddedItems[0] : null;

    }

    #region LD

    /// <summary>
    /// none means no button is down over a rung. init means the button is down but the pointer has
    /// moved 10 units or less. drag means the selection rectangle is active.
    /// </summary>
    enum EdragSelect
    {
      none,
      init,
      drag
    }

    EdragSelect dragSelectLD;
    Point dragSelectLDStart;
    Point dragSelectLDLast;

    /// <summary>
    /// True only in the drag state, so the init phase after a plain click shows no rectangle.
    /// </summary>
    public bool DragSelectLD
    {
      get { return dragSelectLD == EdragSelect.drag; }
    }

    public Point DragSelectLDStart
    {
      get { return dragSelectLDStart; }
    }

    public Point DragSelectLDLast
    {
      get { return dragSelectLDLast; }
    }

    private void Rung_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      try
      {
        // The position is measured relative to the rung element that raised the event, the same
        // element that MouseMove measures against. No PropertyChanged is raised yet.
        dragSelectLDStart = e.GetPosition((FrameworkElement)sender);
        dragSelectLD = EdragSelect.init;
      }
      catch (Exception er)
      { Sim.DisplayException(er); }
    }

    private void Rung_MouseLeave(object sender, MouseEventArgs e)
    {
      try
      {
        // Leaving the rung cancels both init and drag. Bindings are notified only if a state was
        // active.
        if (dragSelectLD != EdragSelect.none)
        {
          dragSelectLD = EdragSelect.none;
          OnPropertyChanged("DragSelectLD");
        }
      }
      catch (Exception er)
      { Sim.DisplayException(er); }
    }

    private void Rung_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      try
      {
        if (dragSelectLD != EdragSelect.none)
        {
          dragSelectLD = EdragSelect.none;
          OnPropertyChanged("DragSelectLD");
        }
      }
      catch (Exception er)
      { Sim.DisplayException(er); }
    }

    private void Rung_MouseMove(object sender, MouseEventArgs e)
    {
      try
      {
        if (dragSelectLD != EdragSelect.none)
        {
          dragSelectLDLast = e.GetPosition((FrameworkElement)sender);
          // Compares the squared distance with 100, which means more than 10 units. From start
          // (0,0), a move to (6,8) gives 36+64=100 and stays in init, while (6,9) gives 117 and
          // switches to drag. DragSelectLDStart is announced once, on this switch.
          if (((dragSelectLDLast.X - dragSelectLDStart.X) * (dragSelectLDLast.X - dragSelectLDStart.X) + (dragSelectLDLast.Y - dragSelectLDStart.Y) * (dragSelectLDLast.Y - dragSelectLDStart.Y) > 100) && (dragSelectLD != EdragSelect.drag))
          {
            dragSelectLD = EdragSelect.drag;
            OnPropertyChanged("DragSelectLD");
            OnPropertyChanged("DragSelectLDStart");
          }
          // Each move while dragging sends the rectangle corners to the rung held in the sender's
          // Tag. A Tag that is not a rung makes the cast throw, and the error is displayed.
          if (dragSelectLD == EdragSelect.drag)
          {
            OnPropertyChanged("DragSelectLDLast");
            ((rung)((FrameworkElement)sender).Tag).setSelectionDragLD((FrameworkElement)sender, dragSelectLDStart, dragSelectLDLast);
          }
        }
      }
      catch (Exception er)
      { Sim.DisplayException(er); }
    }



    #endregion LD

    #endregion selection

    /// <summary>
    /// Clearing the selection first removes the selected rung's flag and its LD selection before
    /// the base prints.
    /// </summary>
    public override void print()
    {
      SelectedRung = null;
      base.print();
    }

    /// <summary>
    /// The canvas Tag must hold the rung. Each click toggles its Collapsed state.
    /// </summary>
    private void collapse_button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      try
      {
        ((rung)((Canvas)sender).Tag).Collapsed = !((rung)((Canvas)sender).Tag).Collapsed;
      }
      catch (Exception er)
      { Sim.DisplayException(er); }
    }
    private void RungTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      try
      {
        // Only a double click toggles, so single clicks on the title leave the rung unchanged.
        if (e.ClickCount == 2)
          ((rung)((Grid)sender).Tag).Collapsed = !((rung)((Grid)sender).Tag).Collapsed;
      }
      catch (Exception er)
      { Sim.DisplayException(er); }
    }

    #region Comment

    private void CommentText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      try
      {
        // While Sim.PrintOrRun is true, clicking the comment text does not open the editor.
        // Otherwise CommentEdit is looked up by name from the sender's name scope, then shown and
        // focused.
        if (Sim.PrintOrRun) return;
        ((FrameworkElement)((FrameworkElement)sender).FindName("CommentEdit")).Visibility = Visibility.Visible;
        ((FrameworkElement)((FrameworkElement)sender).FindName("CommentEdit")).Focus();
      }
      catch (Exception er)
      { Sim.DisplayException(er); }
    }

    /// <summary>
    /// Hides CommentEdit again once it loses focus, so the plain comment text shows again.
    /// </summary>
    private void CommentEdit_LostFocus(object sender, RoutedEventArgs e)
    {
      try
      {
        ((FrameworkElement)((FrameworkElement)sender).FindName("CommentEdit")).Visibility = Visibility.Collapsed;
      }
      catch (Exception er)
      { Sim.DisplayException(er); }
    }

    #endregion Comment

    private void Edit_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      try
      {
        // Plain Enter is consumed and moves focus to rungList, so it ends editing instead of being
        // typed. Enter with any modifier is passed through.
        if (e.Key == System.Windows.Input.Key.Return && e.KeyboardDevice.Modifiers == ModifierKeys.None)
        {
          e.Handled = true;
          rungList.Focus();
        }
      }
      catch (Exception er)
      { Sim.DisplayException(er); }
    }
  }
}
