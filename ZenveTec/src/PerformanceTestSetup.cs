using Racelogic.Core.Win;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Racelogic.DataSource;
using System.Collections.ObjectModel;
using System;
using ZenveTec.Settings;

namespace ZenveTec
{
  /// <summary>
  /// Edits a fixed pool of tests, where adding marks an unused one as in use and deleting clears
  /// that flag rather than removing it.
  /// </summary>
  public class PerformanceTestSetup : PerformanceTestSettingsBase
  {
    /// <summary>
    /// Stores whether this Performance Test Setup has any unsaved changes
    /// </summary>
    private bool hasChanged;

    /// <summary>
    /// Stores the currently selected Performance Test
    /// </summary>
    private PerformanceTest selectedTest;

    /// <summary>
    /// Stores the copy of the selected Performance Test that is being edited
    /// </summary>
    public PerformanceTest testToEdit;

    /// <summary>
    /// Gets the list of Performance Tests that are currently in use
    /// </summary>
    public ObservableCollection<PerformanceTest> AvailablePerformanceTest
    {
      get
      {
        // Builds a new collection on every read, so bindings only see changes after
        // AvailablePerformanceTest is raised again.
        return new ObservableCollection<PerformanceTest>(this.allTests.OfType<PerformanceTest>().Where(pt => pt.InUse));
      }
    }

    /// <summary>
    /// Gets the <see cref="ICommand"/> object for adding a new <see cref="PerformanceTest"/> object
    /// </summary>
    public ICommand AddTest { get; private set; }

    /// <summary>
    /// Gets the <see cref="BeepAtSpeedSettings"/> object for storing data for the <see cref="PerformanceTestType.BeepAtSpeed"/>
    /// </summary>
    public BeepAtSpeedSettings BeepAtSpeed { get; private set; }

    /// <summary>
    /// Gets the <see cref="ICommand"/> object for cancelling changes made to a <see cref="PerformanceTest"/>
    /// </summary>
    public ICommand Cancel { get; private set; }

    /// <summary>
    /// Gets the <see cref="ICommand"/> object for deleting a  <see cref="PerformanceTest"/> object
    /// </summary>
    public ICommand Delete { get; private set; }

    /// <summary>
    /// Gets the <see cref="EndOfTestSettings"/> object for storing data for the End Of Test reset settings
    /// </summary>
    public EndOfTestSettings EndOfTest { get; private set; }

    /// <summary>
    /// Gets and sets the whether End Of Test should be reset, delegates to <see cref="EndOfTestSettings.IsResetEnabled"/>
    /// </summary>
    public override bool IsEndOfTestResetEnabled
    {
      get
      {
        return this.EndOfTest.IsResetEnabled;
      }
      set
      {
        this.EndOfTest.IsResetEnabled = value;
      }
    }

    /// <summary>
    /// Gets and sets how long in seconds to delay reset when <see cref="IsEndOfTestResetEnabled"/> is enabled, delegates to <see cref="EndOfTestSettings.DelaySeconds"/>
    /// </summary>
    public override double EndOfTestDelaySeconds
    {
      get
      {
        return EndOfTest.DelaySeconds;
      }
      set
      {
        this.EndOfTest.DelaySeconds = value;
      }
    }

    /// <summary>
    /// Gets the <see cref="ICommand"/> object for applying the changes to a <see cref="PerformanceTest"/>
    /// </summary>
    public ICommand Ok { get; private set; }

    /// <summary>
    /// Gets and sets the selected <see cref="PerformanceTest"/>
    /// </summary>
    public PerformanceTest SelectedTest
    {
      get
      {
        return this.selectedTest;
      }

      set
      {
        if (value != this.selectedTest)
        {
          this.selectedTest = value;
          RaisePropertyChanged("SelectedTest");
          // The editor works on a clone, so Cancel discards edits by dropping the clone while the
          // selected test stays untouched until Ok.
          TestToEdit = value == null ? null : (PerformanceTest)value.Clone();
        }
      }
    }

    /// <summary>
    /// Gets the <see cref="PerformanceTest"/> for editing purposes
    /// </summary>
    public PerformanceTest TestToEdit
    {
      get
      {
        return this.testToEdit;
      }

      private set
      {
        this.testToEdit = value;
        RaisePropertyChanged("TestToEdit");
      }
    }

    /// <summary>
    /// Gets whether this <see cref="PerformanceTestSetup"/> object has any unsaved changes
    /// </summary>
    internal bool HasChanged 
    {
      get
      {
        // True if this setup or any single test is flagged, so clearing one flag alone does not
        // clear the result.
        return (this.allTests.OfType<PerformanceTest>().Any(pt => pt.HasChanged) || this.hasChanged);
      }

      private set
      {
        this.hasChanged = value;
      }
    }
    public event EventHandler<HasChangedEventArgs> OnHasChanged;

    public PerformanceTestSetup()
    {
      this.BeepAtSpeed = new BeepAtSpeedSettings();
      this.EndOfTest = new EndOfTestSettings();

      // Each command pairs an execute method with a predicate that decides whether its button is
      // enabled.
      this.AddTest = new RacelogicCommand(this.ExecuteAddTest, this.CanAddTest);
      this.Cancel = new RacelogicCommand(this.ExecuteCancel, this.CanCancel);
      this.Delete = new RacelogicCommand(this.ExecuteDelete, this.CanDelete);
      this.Ok = new RacelogicCommand(this.ExecuteOk, this.CanExecuteOk);

      // Reset must run after the settings objects exist, because it rebuilds the tests and hooks
      // their events.
      this.Reset();
    }

    protected override IPerformanceTest CreateTest(PerformanceTestType type)
    {
      // New tests start with the default speed unit.
      return new PerformanceTest(type, default(SpeedUnit));
    }

    /// <summary>
    /// Resets this <see cref="PerformanceTestSetup"/> so that is has not unsaved changes
    /// </summary>
    public override void Reset()
    {
      // Handlers are detached before the base reset and attached again after it, so tests that are
      // replaced stop raising events here and the new ones are hooked exactly once.
      foreach (var pt in this.allTests.OfType<PerformanceTest>())
      {
        pt.PropertyChanged -= this.PerformanceTestPropertyChanged;
      }

      base.Reset();

      foreach (var pt in this.allTests.OfType<PerformanceTest>())
      {
        pt.PropertyChanged += this.PerformanceTestPropertyChanged;
      }

      this.RaisePropertyChanged("AvailablePerformanceTest");

      // Clearing comes last so the rebuild itself does not count as an unsaved change.
      this.ClearHasChanged();
    }

    internal void ClearHasChanged()
    {
      this.HasChanged = false;

      foreach (var pt in this.allTests.OfType<PerformanceTest>())
      {
        pt.ClearHasChanged();
      }
    }

    private bool CanAddTest(object param)
    {
      // Adding is possible only while some test in the pool is still unused; with all in use the
      // command is disabled.
      return this.allTests.OfType<PerformanceTest>().Any(pt => !pt.InUse);
    }

    private bool CanCancel(object param)
    {
      return this.TestToEdit != null;
    }

    private bool CanDelete(object param)
    {
      // Delete takes the test as its command parameter, not the selection, so any listed row can
      // be removed.
      return param is PerformanceTest;
    }

    private void ExecuteAddTest(object param)
    {
      // Reuses the first unused slot and selects it, which also creates a clone for editing.
      var firstNotInUse = this.allTests.OfType<PerformanceTest>().FirstOrDefault(pt => !pt.InUse);
      if (firstNotInUse != null)
      {
        firstNotInUse.InUse = true;
        this.SelectedTest = firstNotInUse;
      }
    }

    private bool CanExecuteOk(object param)
    {
      return this.testToEdit != null;
    }

    private void ExecuteCancel(object param)
    {
      this.SelectedTest = null;
    }

    private void ExecuteDelete(object param)
    {
      // Clearing the selection first drops the edit copy of a test that is about to leave the
      // list.
      if (((PerformanceTest)param) == this.SelectedTest)
      {
        this.SelectedTest = null;
      }

      (((PerformanceTest)param)).InUse = false;
    }

    private void ExecuteOk(object param)
    {
      // Both values are read before Copy, because afterwards the selected test already carries the
      // edited type.
      bool testTypeChanged = this.SelectedTest.TestType != this.TestToEdit.TestType;
      // The query is lazy, so it runs at the foreach below, after Copy; the Equals match must
      // still find the same elements after the copy.
      IEnumerable<Element> elms =
        ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.Where(
          elm =>
          elm.Parameter.ParameterSource == ParameterSourceType.PerformanceTest &&
          elm.Parameter.Parameter is PerformanceTest && this.selectedTest.Equals(elm.Parameter.Parameter));
      
      this.SelectedTest.Copy(this.TestToEdit, true);
      this.RaisePropertyChanged("AvailablePerformanceTest");

      // When the type changes, matching scene elements get their parameter set again so they pick
      // up the new kind of test.
      if (testTypeChanged)
      {
        foreach (var elm in elms)
        {
          elm.Parameter.Parameter = this.SelectedTest;
        }
      }

      // The flag is read from the edit copy; when it is set, listeners are told the list has
      // changed.
      if (TestToEdit.HasChanged)
      {
        OnHasChanged?.Invoke(this, new HasChangedEventArgs(nameof(AvailablePerformanceTest), AvailablePerformanceTest.ToString()));
      }
    }

    private void PerformanceTestPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only changes to InUse alter the visible list; other test changes are tracked through each
      // test's own HasChanged.
      if (string.Equals(e.PropertyName, "InUse"))
      {
        this.RaisePropertyChanged("AvailablePerformanceTest");
        OnHasChanged?.Invoke(this, new HasChangedEventArgs(nameof(AvailablePerformanceTest), AvailablePerformanceTest.ToString()));
      }
    }

    public Guid HasChangedIdentifier => Guid.Parse("{080C41C3-DCC6-4089-A2FC-CB0B67903FD5}");
  }
}
