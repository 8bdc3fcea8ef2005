/*
 * Manages a scene element made of one or more bar graphics. It keeps the bar collection, one
 * dynamic adorner per bar in the element's adorner layer, the selected bar, and a shared test
 * value that is pushed to every bar. Bars come from the constructor, the add command, a copy, or
 * from helper descriptions that Initialise stores and the next layout update turns into bars and
 * adorners. Bar property and range events are relayed as element change notifications, and bar
 * selection is kept exclusive and tied to the element's own selection. The background image setter
 * and the size properties keep the bars inside the image bounds.
 */
namespace ZenveTec
{
    using ActiproSoftware.Windows.Controls;
    using Racelogic.Core;
    using Racelogic.Core.Win;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using ZenveTec.Settings;

    /// <summary>
    /// Interaction logic for BarElement.xaml.
    /// </summary>
    public partial class BarElement : Element, ISupportsAutoTestValue, IUndo, IBarElement
    {
        #region Static

        /// <summary>
        /// Counter shared by every BarElement, passed by reference to the base GetUniqueSaveName so
        /// each new element gets a distinct "Multibar_" save name.
        /// </summary>
        internal static int Count = 0;

        #endregion Static

        #region Fields and Constructor

        /// <summary>
        /// Owned list of bars; each bar added here is expected to have BarPropertyChanged and
        /// BarRange_PropertyChanged attached and, once an adorner layer exists, a matching entry in
        /// BarAdorner.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<BarGraphic> bars;

        /// <summary>
        /// Backing field for SelectedBar; some paths write it directly to avoid the setter's side
        /// effects of raising a notification and setting the bar's IsSelected.
        /// </summary>
        private BarGraphic selectedBar;

        internal BarElement(bool createDefaultBar = true) : base(ElementType.Bar)
        {
            // Passing null means no existing element list is given to check the name against.
            SaveName = GetUniqueSaveName(null);
            Parameter.Parameter = default(GpsParameterSourceType);
            bars = new System.Collections.ObjectModel.ObservableCollection<BarGraphic>();
            // The copy and load paths can pass false so the element starts without the default bar
            // and gets its bars from helpers instead.
            if (createDefaultBar)
            {
                bars.Add(new BarGraphic(this, null));
                bars[0].PropertyChanged += BarPropertyChanged;
                bars[0].Range.PropertyChanged += BarRange_PropertyChanged;
                // The field is set rather than SelectedBar, so the default bar is not flagged as
                // selected during construction.
                selectedBar = Bars[Bars.Count - 1];
            }

            // The adorner list starts empty; adorners can only be added once the element is in a
            // visual tree with an adorner layer.
            BarAdorner = new List<DynamicAdorner>();
            AddBar = new Racelogic.Core.Win.RacelogicCommand(ExecuteAddBar, CanAddBar);
            RemoveBar = new Racelogic.Core.Win.RacelogicCommand(ExecuteRemoveBar, CanRemoveBar);
            // The commands are created before InitializeComponent so any XAML bindings to AddBar
            // and RemoveBar find them.
            InitializeComponent();
        }

        #endregion Fields and Constructor

        #region EventHandlers

        /// <summary>
        /// Relays bar property changes to the element: keeps only one bar selected, selects the
        /// element itself when one of its bars is selected, and reports appearance changes as
        /// element changes.
        /// </summary>
        private void BarPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //This event handler is called when a change in the properties is made so that the correct dynamic adorner is displayed.
            BarGraphic changedBarGraphic = (BarGraphic)sender;
            switch (e.PropertyName)
            {
                case "IsSelected":
                    // Every other bar is cleared with its handlers detached, so clearing its
                    // IsSelected does not re-enter this handler and start another round of
                    // deselection.
                    foreach (BarGraphic barGraphic in Bars.Where(b => b != changedBarGraphic))
                    {
                        barGraphic.PropertyChanged -= BarPropertyChanged;
                        barGraphic.Range.PropertyChanged -= BarRange_PropertyChanged;
                        barGraphic.IsSelected = false;
                        barGraphic.PropertyChanged += BarPropertyChanged;
                        barGraphic.Range.PropertyChanged += BarRange_PropertyChanged;
                    }

                    // Deselecting a bar only clears the others; the element and SelectedBar are
                    // left as they are.
                    if (changedBarGraphic.IsSelected)
                    {
                        // Selecting a bar of an element that is not selected first makes this
                        // element the selected one on the scene canvas.
                        if (!IsSelected)
                        {
                            changedBarGraphic.PropertyChanged -= BarPropertyChanged;
                            changedBarGraphic.Range.PropertyChanged -= BarRange_PropertyChanged;
                            SceneCanvas sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
                            sceneCanvas.SelectedElement = this;
                            // The element's IsSelected setter clears the selection of all its
                            // bars, so if the scene canvas sets it, this line puts the bar's
                            // selection back, again with handlers detached to avoid recursion.
                            changedBarGraphic.IsSelected = true;
                            changedBarGraphic.PropertyChanged += BarPropertyChanged;
                            changedBarGraphic.Range.PropertyChanged += BarRange_PropertyChanged;
                        }

                        // The guard keeps the SelectedBar setter from running again when the bar
                        // is already the selected one.
                        if (SelectedBar != changedBarGraphic)
                        {
                            SelectedBar = Bars[Bars.IndexOf(changedBarGraphic)];
                        }
                    }

                    break;
                // Only these three bar properties count as element changes; any other property
                // name is ignored.
                case "Colour":
                case "FillDirection":
                case "MinimumPosition":
                    RaiseOnHasChanged("Bar." + e.PropertyName);
                    break;
            }
        }

        /// <summary>
        /// Reports a change to a bar's range as an element change.
        /// </summary>
        private void BarRange_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //This event handler is called when a change to the range is made so that the correct dynamic adorner is displayed.
            MinMaxTestValue changedMinMaxTestValue = (MinMaxTestValue)sender;
            // TestValue changes are skipped because the test value is animated continuously and
            // must not mark the element as changed; only edits such as Minimum or Maximum are
            // reported.
            if (!string.Equals(e.PropertyName, nameof(MinMaxTestValue.TestValue)))
            {
                RaiseOnHasChanged("Bar.Range");
            }
        }
        #endregion EventHandlers

        #region Commands

        public ICommand AddBar { get; private set; }
        public ICommand RemoveBar { get; private set; }

        #endregion Commands

        #region Commands - Actions

        /// <summary>
        /// Adding is allowed only when the element has an adorner layer, because ExecuteAddBar must
        /// create an adorner for the new bar.
        /// </summary>
        private bool CanAddBar(object param)
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);

            return adornerLayer != null;
        }

        private bool CanRemoveBar(object param)
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);

            // At least one bar must remain, so removal is refused when only one bar is left.
            return adornerLayer != null && SelectedBar != null && bars.Count > 1;
        }

        #endregion Commands - Actions

        #region TestValue

        /// <summary>
        /// Direction flag handed by reference to MinMax.UpdateTestValue, so the automatic test
        /// value keeps moving in its current direction between calls.
        /// </summary>
        private bool IncreaseTestValue = true;

        /// <summary>
        /// Test value to restore when the bars are rebuilt from helpers on a layout update; NaN
        /// means none is pending and a random start value is chosen instead.
        /// </summary>
        private double RequiredTestValue { get; set; } = double.NaN;

        private AutoTestValue automaticTestValue;

        public AutoTestValue AutomaticTestValue
        {
            get
            {
                // The AutoTestValue is created on first access with CustomAutoUpdateTestValue as
                // the step it runs.
                return automaticTestValue ?? (automaticTestValue = new AutoTestValue(CustomAutoUpdateTestValue));
            }
        }

        /// <summary>
        /// Advances the test value one step within the combined range of all bars, as computed by
        /// GetRange.
        /// </summary>
        private void CustomAutoUpdateTestValue()
        {
            GetRange(out double min, out double max);
            TestValue = MinMax.UpdateTestValue(min, max, testValue, ref IncreaseTestValue);
        }

        private double testValue;
        /// <summary>
        /// Element-wide test value; setting it forwards the value to every bar.
        /// </summary>
        public double TestValue
        {
            get
            {
                return testValue;
            }
            set
            {
                // The comparison uses the incoming value, while the stored value is rounded, so a
                // value that rounds to the current one still raises a notification.
                if (value != testValue)
                {
                    // Stored to two decimals with midpoints rounded away from zero, for example
                    // 12.345 is stored as 12.35.
                    testValue = Math.Round(value, 2, MidpointRounding.AwayFromZero);
                    RaisePropertyChanged(nameof(TestValue));

                    // The bars receive the value as passed in, before rounding.
                    foreach (BarGraphic bar in Bars)
                    {
                        bar.TestValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Only a selected element restarts its test value from zero and moving upward; otherwise
        /// the call does nothing.
        /// </summary>
        public void ResetTestValue(bool elementIsSelected)
        {
            if(elementIsSelected)
            {
                TestValue = 0;
                IncreaseTestValue = true;
            }
        }

        #endregion TestValue

        #region XAML Properties

        /// <inheritdoc/>
        public override string BackgroundImage
        {
            get
            {
                return base.BackgroundImage;
            }
            // Applies a new background image only after checking that it can be read and, outside
            // initialisation, that it is not larger than the maximum size and not smaller than the
            // bars; a change of size alone also triggers the checks.
            set
            {
                ////If the background image has changed
                if (value != backgroundImage || OriginalSize == null || OriginalSize.Value.Width != Size.Width || OriginalSize.Value.Height != Size.Height)
                {
                    bool bSetBackgroundImage = true;

                    // An unreadable image shows an error and leaves the current image and size
                    // unchanged.
                    if (!Helper.GetImageSize(value, out double newWidth, out double newHeight))
                    {
                        ThemedMessageBox.Show(Application.Current.MainWindow, ZenveTec.Properties.Resources.ErrorOccuredReadingFile + Environment.NewLine + ZenveTec.Properties.Resources.UnableToSetAsBackgroundImage);
                        return;
                    }

                    bool resizeBars = false;

                    // During initialisation the size checks are skipped, so loaded images are
                    // accepted as they are.
                    if (!IsInitialising)
                    {
                        if (newWidth > MaximumImageSize.Width || newHeight > MaximumImageSize.Height)
                        {
                            DisplayImageTooLargeErrorMessage();
                            bSetBackgroundImage = false;
                        }

                        //Calculate the minimum size of the image
                        Size minImageSize = base.MinimumImageSize;
                        // This minimum uses each bar's size only, not its position, so a bar can
                        // still fit the image if it is moved.
                        foreach (BarGraphic bar in bars)
                        {
                            minImageSize.Width = Math.Max(minImageSize.Width, bar.Size.Width);
                            minImageSize.Height = Math.Max(minImageSize.Height, bar.Size.Height);
                        }

                        // An image smaller than the largest bar is refused; an image that holds
                        // every bar but not at their current positions is accepted and the bars
                        // are moved inside it.
                        if (newWidth < minImageSize.Width || newHeight < minImageSize.Height)
                        {
                            ThemedMessageBox.Show(Application.Current.MainWindow, ZenveTec.Properties.Resources.ImageTooSmall);
                            bSetBackgroundImage = false;
                        }
                        else if (newWidth < MinimumImageSize.Width || newHeight < MinimumImageSize.Height)
                        {
                            // This compares against the overridden MinimumImageSize, which
                            // includes each bar's position plus size.
                            resizeBars = true;
                        }
                    }

                    //If the background image has changed and is a valid size
                    if (bSetBackgroundImage)
                    {
                        // The backing field is written directly so the base setter's logic is not
                        // run again.
                        backgroundImage = value;
                        RaisePropertyChanged(nameof(BackgroundImage));
                        Size = new Size(newWidth, newHeight);
                        // OriginalSize is recorded along with Size, so ExecuteReturnToOriginalSize
                        // can later scale back to this image size.
                        OriginalSize = new Size(newWidth, newHeight);
                        BackgroundImageSource = Element.GetImageSource(backgroundImage, IsBackgroundTransparent);

                        // Bars that overflow are moved back inside, not resized; for example with
                        // a new width of 300, a bar at X 250 with width 100 is moved to X 200.
                        if (resizeBars)
                        {
                            foreach (BarGraphic bar in bars)
                            {
                                bool resized = false;
                                Point newLocation = new(bar.Location.X, bar.Location.Y);
                                if (bar.Location.X + bar.Size.Width > newWidth)
                                {
                                    resized = true;
                                    newLocation.X = newWidth - bar.Size.Width;
                                }
                                if (bar.Location.Y + bar.Size.Height > newHeight)
                                {
                                    resized = true;
                                    newLocation.Y = newHeight - bar.Size.Height;
                                }
                                if (resized)
                                {
                                    bar.SetLocation(newLocation);
                                }
                            }
                        }

                        // The element is marked changed and the change is reported, so the new
                        // image has to be saved.
                        HasChanged = true;
                        RaiseOnHasChanged("BackgroundImage");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the bars.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<BarGraphic> Bars
        {
            get
            {
                return bars;
            }
        }

        IParameterProperties IBarElement.Parameter => Parameter;

        /// <summary>
        /// Builds a new read-only snapshot list on every access, so later changes to Bars are not
        /// reflected in a list already returned.
        /// </summary>
        IReadOnlyList<IBarGraphic> IBarElement.BarGraphics => Bars.Cast<IBarGraphic>().ToList().AsReadOnly();

        /// <summary>
        /// Gets the Error string.
        /// </summary>
        public override string ErrorString
        {
            get
            {
                StringBuilder errorString = new StringBuilder(base.ErrorString);
                // Only the first bar that is not ok to save adds its error text; the loop breaks
                // after one.
                foreach (BarGraphic bar in bars.Where(b => !b.IsOkToSave))
                {
                    errorString.AppendLine(bar.ErrorString);
                    break;
                }
                return errorString.ToString();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Element has changed.
        /// </summary>
        public override bool HasChanged
        {
            get
            {
                // Reports a change if any bar has changed, even when the element's own flag is
                // clear.
                foreach (BarGraphic item in bars.Where(b => b.HasChanged))
                {
                    return true;
                }
                return base.HasChanged;
            }
            protected set
            {
                base.HasChanged = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Element settings are valid.
        /// </summary>
        public override bool IsOkToSave
        {
            get
            {
                // The element's own check runs first; the bars are checked only when it passes,
                // and the first failing bar ends the loop.
                bool isOk = base.IsOkToSave;
                if (isOk)
                {
                    foreach (BarGraphic bar in Bars.Where(b => !b.IsOkToSave))
                    {
                        isOk = false;
                        break;
                    }
                }
                return isOk;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this Element is selected.
        /// </summary>
        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                // The base setter is called only on a real change, but the bar clearing below runs
                // on every assignment.
                if (value != base.IsSelected)
                {
                    base.IsSelected = value;
                }

                // Clears every bar's selection and redraws every bar, so selecting or deselecting
                // the element always starts with no bar selected.
                foreach (BarGraphic barGraphic in Bars)
                {
                    if (barGraphic.IsSelected)
                    {
                        barGraphic.IsSelected = false;
                    }
                    barGraphic.InvalidateVisual();
                }

                // Deselecting the element also clears SelectedBar; selecting it leaves SelectedBar
                // to be set by a bar selection.
                if (value == false)
                {
                    SelectedBar = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected bar.
        /// </summary>
        public BarGraphic SelectedBar
        {
            get
            {
                return selectedBar;
            }
            set
            {
                // Assigning the same bar again does nothing, which BarPropertyChanged relies on to
                // avoid loops.
                if (value != selectedBar)
                {
                    selectedBar = value;
                    RaisePropertyChanged(nameof(SelectedBar));
                    // Setting IsSelected on the new bar raises BarPropertyChanged, which clears
                    // the other bars; a null value clears the selection without touching any bar.
                    if (value is not null)
                        value.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Gets the minimum size of the element so that all bars fit.
        /// </summary>
        internal override Size MinimumSize
        {
            get
            {
                // The element must reach at least the far edge of every bar, for example a bar at
                // X 40 with width 100 needs width 140.
                double width = base.MinimumSize.Width;
                double height = base.MinimumSize.Height;
                foreach (BarGraphic bar in Bars)
                {
                    width = Math.Max(width, bar.Location.X + bar.Size.Width);
                    height = Math.Max(height, bar.Location.Y + bar.Size.Height);
                }
                return new Size(width, height);
            }
        }

        /// <summary>
        /// Gets the minimum size of the background image so that all bars fit.
        /// </summary>
        protected internal override Size MinimumImageSize
        {
            get
            {
                // Same far-edge rule as MinimumSize, but starting from the base image minimum; the
                // background image setter uses it to decide whether bars must be moved.
                Size minImageSize = base.MinimumImageSize;
                foreach (BarGraphic bar in bars)
                {
                    minImageSize.Width = Math.Max(minImageSize.Width, bar.Location.X + bar.Size.Width);
                    minImageSize.Height = Math.Max(minImageSize.Height, bar.Location.Y + bar.Size.Height);
                }
                return minImageSize;
            }
        }

        #endregion XAML Properties

        #region Methods

        /// <summary>
        /// Runs on layout updates: builds any pending bars from BarHelpers and then makes sure
        /// every bar has an adorner once the adorner layer exists.
        /// </summary>
        protected override void ElementLayoutUpdated(object sender, EventArgs e)
        {
            //This method is called when the element has been loaded
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
            bool barHelpersNotNull = BarHelpers != null;
            bool AdornerLayerNotNull = adornerLayer != null;

            // With no pending helpers and no adorner layer there is nothing to do yet, so the
            // method waits for a later layout update.
            if (!barHelpersNotNull && !AdornerLayerNotNull)
            {
                return;
            }

            // Change notifications are suppressed while bars and adorners are built, so loading
            // does not count as an edit.
            SupressIHasChanged = true;

            if (barHelpersNotNull)
            {
                // IsInitialising makes the background image setter and ExecuteAddBar skip their
                // size checks and automatic placement while loaded bars are created.
                IsInitialising = true;

                //This creates the for each of the bar graphics that need to be added
                foreach (BarGraphicHelper barGraphicHelper in BarHelpers)
                {
                    // Bars from helpers are added after any bars already in the list, each with
                    // its event handlers attached.
                    Bars.Add(new BarGraphic(this, barGraphicHelper));
                    BarGraphic newBar = Bars[Bars.Count - 1];
                    newBar.PropertyChanged += BarPropertyChanged;
                    newBar.Range.PropertyChanged += BarRange_PropertyChanged;

                    // A test value carried over from Initialise is applied to each new bar.
                    if (!double.IsNaN(RequiredTestValue))
                    {
                        newBar.TestValue = RequiredTestValue;
                    }
                }
                // A selected index stored by Initialise is applied once and then cleared; without
                // one the last bar is selected.
                if (RequiredBarForSelection is not null)
                {
                    SelectedBar = bars[(int)RequiredBarForSelection];
                    RequiredBarForSelection = null;
                }
                else
                {
                    SelectedBar = Bars[Bars.Count - 1];
                }
                IsInitialising = false;

                // Clearing the helpers makes sure the bars are built only once, even though this
                // runs on every layout update.
                BarHelpers = null;

                // The start test value is the pending RequiredTestValue if there is one; otherwise
                // a random number is passed to Maths.FindExactValue with input range 0 to 1 and
                // the combined bar range as output range.
                GetRange(out double min, out double max);
                double randomNumber = AutoTestValue.InitialTestValueGenerator.NextDouble();
                TestValue = double.IsNaN(RequiredTestValue) ? Maths.FindExactValue(inMin: 0, inMax: 1, randomNumber, outMin: (float)min, outMax: (float)max) : RequiredTestValue;
                // The pending value is used once and then reset to NaN.
                RequiredTestValue = double.NaN;
            }

            //Adds the and adorners at the correct position.
            if (adornerLayer is not null)
            {
                // The first bar gets its adorner only if the adorner list is empty.
                if (bars.Count > 0 && Bars[0] is not null && BarAdorner.Count == 0)
                {
                    BarAdorner.Add(new DynamicAdorner(this, Bars[0], 1, 1));
                    adornerLayer.Add(BarAdorner[0]);
                }
                // The loop continues from the current adorner count, so only bars without an
                // adorner get one; this works because adorners are added in bar order.
                for (int i = BarAdorner.Count; i < bars.Count; i++)
                {
                    DynamicAdorner NewBarAdorner = new DynamicAdorner(this, Bars[i], 1, 1);
                    BarAdorner.Add(NewBarAdorner);
                    adornerLayer.Add(NewBarAdorner);
                    bars[i].InvalidateVisual();
                }
                // The base layout handling is called only once the adorner layer exists.
                base.ElementLayoutUpdated(sender, e);
            }

            SupressIHasChanged = false;
        }

        /// <summary>
        /// Restores the element to its original image size, then each bar resets its own size and
        /// is repositioned and rescaled relative to OriginalSize by ReturnChildToOriginalSize.
        /// </summary>
        protected override void ExecuteReturnToOriginalSize(object param)
        {
            //This method resized the bars back to the original images size.
            base.ExecuteReturnToOriginalSize(param);

            if (Bars != null && Bars.Count() > 0)
            {
                foreach (BarGraphic bar in Bars)
                {
                    // A bar's own reset runs only when its command allows it; the repositioning
                    // below runs for every bar either way.
                    if (bar.ReturnToOriginalSize.CanExecute(param))
                    {
                        bar.ReturnToOriginalSize.Execute(param);
                    }

                    Size newBarSize;
                    Point newBarLocation;
                    ReturnChildToOriginalSize(OriginalSize.Value, bar.Size, bar.Location, out newBarSize, out newBarLocation);

                    // The location is set before the size, from the values
                    // ReturnChildToOriginalSize computed from the bar's size and location before
                    // this step.
                    bar.SetLocation(newBarLocation);

                    bar.Size = newBarSize;
                }
            }
        }

        /// <summary>
        /// Draws every bar as a rectangle filled with its colour and a one-pixel outline in the
        /// same colour, offset by the given location.
        /// </summary>
        protected override void GetDynamicLayerImage(DrawingContext ctx, Point location)
        {
            SolidColorBrush brush = null;
            Pen pen = null;
            foreach (BarGraphic barGraph in bars)
            {
                brush = new SolidColorBrush(barGraph.Colour);
                pen = new Pen(brush, 1);
                ctx.DrawRectangle(brush, pen, new Rect(new Point(barGraph.Location.X + location.X, barGraph.Location.Y + location.Y), barGraph.Size));
            }
            brush = null;
            pen = null;
        }

        protected internal override string GetUniqueSaveName(System.Collections.Generic.List<Element> elements = null)
        {
            // The prefix and the shared Count counter produce names for bar elements; the optional
            // list is passed through for the uniqueness check.
            return GetUniqueSaveName(@"Multibar_", ref Count, elements);
        }

        /// <summary>
        /// Rebuilds the adorners for all bars, one per bar in bar order.
        /// </summary>
        internal override void AddDynamicLayerAdorner()
        {
            //This method is used to add the adorners when this element is selected
            RemoveDynamicLayerAdorner();
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);

            // Without an adorner layer no adorners are created; ElementLayoutUpdated adds them
            // later.
            if (adornerLayer is not null)
            {
                SupressIHasChanged = true;
                for (int i = 0; i < bars.Count; i++)
                {
                    BarAdorner.Add(new DynamicAdorner(this, Bars[i], 1, 1));
                    adornerLayer.Add(BarAdorner[BarAdorner.Count - 1]);
                }
                SupressIHasChanged = false;
            }
        }

        /// <summary>
        /// Clears the change flag of the element and of every bar, since HasChanged reports true
        /// while any bar is still flagged.
        /// </summary>
        internal override void ClearHasChanged()
        {
            //This method sets the HasChanged property to false.
            base.ClearHasChanged();

            foreach (BarGraphic barGraph in bars)
            {
                barGraph.ClearHasChanged();
            }
        }

        /// <summary>
        /// Loads the element's properties on the UI thread and stores the bar descriptions as
        /// helpers for the next layout update.
        /// </summary>
        internal void Initialise(
            Point location,
            bool isTransparent,
            string backgroundImage,
            System.Xml.Linq.XAttribute group,
            string dataSource,
            List<BarGraphicHelper> bars,
            List<VciBin> vciBins,
            Size? size = default,
            int? selectedBar = default,
            string obdPid = null)
        {
            // Invoke runs the work on the UI thread and waits for it, because it creates and
            // removes WPF objects.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                LoadDefaultProperties(location, backgroundImage, isTransparent, dataSource, group, vciBins, size, obdPid);
                //Store the bar graphics to create.
                BarHelpers = new List<BarGraphicHelper>(bars);
                // When a size is given, the bars from the constructor are removed so that only the
                // bars from the helpers remain. The removal loop ends when no bar is left to
                // select. The helpers are applied on the next layout update.
                if (size is not null)
                {
                    // Selection starts at the last bar so the loop below removes bars from the
                    // end.
                    SelectedBar = this.bars.Count > 0 ? Bars[Bars.Count - 1] : null;

                    while (SelectedBar is not null)
                    {
                        BarGraphic barToRemove = SelectedBar;
                        // RemoveBar removes the selected bar only when the element has an adorner
                        // layer and the bar has an adorner; in that case it also moves SelectedBar
                        // to the new last bar or null.
                        RemoveBar.Execute(null);
                        // If SelectedBar did not move, the command removed nothing, so the bar is
                        // removed here with its handlers detached.
                        if (SelectedBar == barToRemove)
                        {
                            // The bar has no adorner yet, so it is removed from the list directly.
                            barToRemove.PropertyChanged -= BarPropertyChanged;
                            barToRemove.Range.PropertyChanged -= BarRange_PropertyChanged;
                            Bars.Remove(barToRemove);
                            SelectedBar = Bars.Count > 0 ? Bars[Bars.Count - 1] : null;
                        }
                    }

                    // The selected index and the current test value are kept for
                    // ElementLayoutUpdated, which applies them after building the bars from the
                    // helpers.
                    this.RequiredBarForSelection = selectedBar;

                    this.RequiredTestValue = this.testValue;

                    // The layout handler is attached here only when a size is given.
                    this.LayoutUpdated += ElementLayoutUpdated;
                }
            });
        }

        /// <summary>
        /// This method initialises the Bar graphic by copying the given bar.
        /// </summary>
        /// <param name="barElement">This is the bar to copy.</param>
        internal void Initialise(Point newLocation, BarElement barElement, bool isCopy = false)
        {
            IsInitialising = true;
            // This local list hides the BarHelpers property inside this method.
            List<BarGraphicHelper> BarHelpers = new List<BarGraphicHelper>(barElement.Bars.Count);
            foreach (BarGraphic barGraphic in barElement.Bars)
            {
                // The boolean records whether the minimum is at the second available position, the
                // range is packed into a Point as (Minimum, Maximum), and GetBarSize supplies the
                // size.
                BarHelpers.Add(new BarGraphicHelper(barGraphic.Colour, barGraphic.FillDirection, barGraphic.MinimumPosition == barGraphic.AvailableMinimumValueLocations[1], barGraphic.Location, new Point(barGraphic.Range.Minimum, barGraphic.Range.Maximum), GetBarSize(barGraphic)));
            }
            IsInitialising = false;

            // No size is passed, so the overload keeps the bars already present and stores the
            // helpers for the layout update.
            Initialise(newLocation, barElement.IsBackgroundTransparent, barElement.BackgroundImage, null, "", BarHelpers, null);
            // For a copy the bars are also created right away from the helpers with their recorded
            // sizes.
            if (isCopy)
            {
                foreach (BarGraphicHelper barHelper in BarHelpers)
                {
                    Bars.Add(new BarGraphic(this, barHelper));
                    Bars[Bars.Count - 1].Size = new Size(barHelper.Size.Width, barHelper.Size.Height);
                }
            }

            // Parameter settings and the source's width and height are applied on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                LoadParameterProperties("", null, barElement.Parameter);
                Width = barElement.Width;
                Height = barElement.Height;
            });
        }

        /// <summary>
        /// Redraws the adorners that hold the given bar.
        /// </summary>
        internal void InvalidateAdorner(BarGraphic barGraphic)
        {
            foreach (DynamicAdorner adorner in BarAdorner.Where(a => a.Child == barGraphic))
            {
                adorner.InvalidateVisual();
            }
        }

        /// <summary>
        /// Removes every adorner from the layer and empties the list; with no adorner layer the
        /// list is left as it is.
        /// </summary>
        internal override void RemoveDynamicLayerAdorner()
        {
            //This method removes the adorners from the AdornerLayer
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);

            if (adornerLayer is not null)
            {
                SupressIHasChanged = true;
                // Adorners are taken from the front until none remain, each detaching its child
                // before it is dropped from the list.
                while (BarAdorner.Count > 0)
                {
                    BarAdorner[0].RemoveChild();
                    BarAdorner.RemoveAt(0);
                }
                SupressIHasChanged = false;
            }
        }
        #endregion Methods

        #region Commands - Actions

        /// <summary>
        /// This method adds a new bar to the bar graphic element
        /// </summary>
        /// <param name="param">
        /// This parameter is used if the new bar should be created recalling a previous delete.
        /// </param>
        private void ExecuteAddBar(object param)
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer is not null)
            {
                // The previous suppression state is kept so that a call made while notifications
                // are already suppressed leaves them suppressed.
                bool previousHasChanged = SupressIHasChanged;
                SupressIHasChanged = true;
                // With no bars, a temporary default bar is used as the reference for position and
                // range.
                BarGraphic lastBar = Bars.Count > 0 ? Bars[Bars.Count - 1] : new BarGraphic(this, null);
                Bars.Add(new BarGraphic(this, param));
                Bars[Bars.Count - 1].PropertyChanged += BarPropertyChanged;
                Bars[Bars.Count - 1].Range.PropertyChanged += BarRange_PropertyChanged;

                BarAdorner.Add(new DynamicAdorner(this, Bars[Bars.Count - 1], 1, 1));
                adornerLayer.Add(BarAdorner[BarAdorner.Count - 1]);
                // During initialisation the new bar keeps its helper position and range and the
                // selection is not changed.
                if (!IsInitialising)
                {
                    double x = 0;
                    double y = 0;
                    double min = 0;
                    double max = 0;
                    bool atMin = true;
                    if (lastBar is not null)
                    {
                        switch (lastBar.FillDirection)
                        {
                            case FillDirectionType.LeftToRight:
                                //Put the new bar to the right of the last one
                                x = lastBar.Location.X + lastBar.Size.Width;
                                y = lastBar.Location.Y;
                                // atMin is true when the last bar's minimum is at the edge the new
                                // bar is placed away from, so the new range carries on upward.
                                atMin = lastBar.MinimumPosition == MinimumValuePosition.Left;
                                break;
                            case FillDirectionType.RightToLeft:
                                //Put the new bar to the left of the last one
                                x = lastBar.Location.X - lastBar.Size.Width;
                                y = lastBar.Location.Y;
                                atMin = lastBar.MinimumPosition == MinimumValuePosition.Right;
                                break;
                            case FillDirectionType.TopToBottom:
                                //Put the new bar below the last one
                                x = lastBar.Location.X;
                                y = lastBar.Location.Y + lastBar.Size.Height;
                                atMin = lastBar.MinimumPosition == MinimumValuePosition.Bottom;
                                break;
                            case FillDirectionType.BottomToTop:
                                //Put the new bar above the last one
                                x = lastBar.Location.X;
                                y = lastBar.Location.Y - lastBar.Size.Height;
                                atMin = lastBar.MinimumPosition == MinimumValuePosition.Top;
                                break;
                        }
                    }

                    //Check new bar is within the background
                    if (x < 0)
                    {
                        x = 0;
                    }
                    else if (x + Bars[Bars.Count - 1].Width > Size.Width)
                    {
                        x = Size.Width - Bars[Bars.Count - 1].Width;
                    }
                    if (y < 0)
                    {
                        y = 0;
                    }
                    else if (y + Bars[Bars.Count - 1].Height > Size.Height)
                    {
                        y = Size.Height - Bars[Bars.Count - 1].Height;
                    }
                    Bars[Bars.Count - 1].SetLocation(new Point(x, y));

                    // When atMin is true the new range starts at the last maximum and has the same
                    // span, so 0 to 100 gives 100 to 200; otherwise it ends at the last minimum,
                    // so 0 to 100 gives -100 to 0.
                    min = atMin ? lastBar.Range.Maximum : lastBar.Range.Minimum - (lastBar.Range.Maximum - lastBar.Range.Minimum);
                    max = atMin ? min + lastBar.Range.Maximum - lastBar.Range.Minimum : lastBar.Range.Minimum;

                    Bars[Bars.Count - 1].Range.Minimum = min;
                    Bars[Bars.Count - 1].Range.Maximum = max;

                    // All bars are cleared before the new bar is selected, so exactly one bar ends
                    // up selected.
                    foreach (BarGraphic b in bars) b.IsSelected = false;

                    SelectedBar = Bars[Bars.Count - 1];

                    // The new bar starts at the element's current test value.
                    SelectedBar.TestValue = TestValue;
                }

                bars[Bars.Count - 1].InvalidateVisual();

                // The new bar is flagged for saving only when notifications were not already
                // suppressed before this call.
                if (!previousHasChanged)
                {
                    SupressIHasChanged = false;
                    Bars[Bars.Count - 1].SaveChangesRequired = true;
                }
            }
        }

        /// <summary>
        /// This method removes the currently selected bar.
        /// </summary>
        /// <param name="param">
        /// This parameter is not used.
        /// </param>
        private void ExecuteRemoveBar(object param)
        {
            if (AdornerLayer.GetAdornerLayer(this) is not null)
            {
                SupressIHasChanged = true;
                DynamicAdorner adorner = null;
                // The first adorner whose child is the selected bar is used; if none is found no
                // bar is removed, but "Bar.Removed" is still raised.
                foreach (DynamicAdorner ad in BarAdorner.Where(ba => ba.Child == SelectedBar))
                {
                    adorner = ad;
                    break;
                }

                if (adorner is not null)
                {
                    adorner.RemoveChild();
                    Bars.Remove(SelectedBar);
                    selectedBar.PropertyChanged -= BarPropertyChanged;
                    selectedBar.Range.PropertyChanged -= BarRange_PropertyChanged;
                    BarAdorner.Remove(adorner);
                    adorner = null;
                    // Selection moves to the last remaining bar, or to null when none is left.
                    SelectedBar = bars.Count > 0 ? Bars[Bars.Count - 1] : null;
                }
                SupressIHasChanged = false;
                RaiseOnHasChanged("Bar.Removed");
            }
        }
        #endregion Commands Actions

        #region Private Methods

        /// <summary>
        /// Finds the smallest minimum and largest maximum over all bars, for example ranges 0 to
        /// 100 and 50 to 300 give 0 to 300; with no bars min stays double.MaxValue and max stays
        /// double.MinValue.
        /// </summary>
        private void GetRange(out double min, out double max)
        {
            min = double.MaxValue;
            max = double.MinValue;

            foreach (BarGraphic barGraphic in bars)
            {
                min = Math.Min(min, barGraphic.Range.Minimum);
                max = Math.Max(max, barGraphic.Range.Maximum);
            }
        }

        /// <summary>
        /// This method returns the size of the Bar contained in the framework element
        /// N.B. This method is required as the image used in the bar graph may be a None or Left to Right
        /// therefore either the height or width will be the size of the bar and the other 0.
        /// </summary>
        private Size GetBarSize(BarGraphic bar)
        {
            // The framework Width and Height are used only when both dimensions of Size are zero.
            Size barSize = new Size(bar.Size.Width, bar.Size.Height);
            if (barSize.Width == 0 && barSize.Height == 0)
            {
                barSize = new Size(bar.Width, bar.Height);
            }
            return barSize;
        }

        /// <summary>
        /// Gets or sets the adorners of the bars.
        /// </summary>
        private System.Collections.Generic.List<DynamicAdorner> BarAdorner { get; set; }

        /// <summary>
        /// Gets or sets the Bar Graphic helpers to be used when the element is rendered.
        /// </summary>
        private List<BarGraphicHelper> BarHelpers { get; set; }

        /// <summary>
        /// Index into Bars of the bar to select after the helpers are built; null means the last
        /// bar is selected.
        /// </summary>
        private int? RequiredBarForSelection { get; set; }

        #endregion Private Methods
    }
}
