/*
 * Shows one of several child entries inside a single scene element, either as a Range (a default
 * entry plus entries chosen by which one contains a test value) or as a Carousel (entries shown in
 * turn, the first serving as the background). One RangeChildElementControl, DynamicRange, stands
 * in on the canvas for whichever child is selected and is drawn through a DynamicAdorner on the
 * adorner layer. Edits flow both ways: DynamicRangePropertyChanged copies moves and resizes of the
 * control into SelectedRange, and SelectedRangePropertyChanged pushes child changes back to the
 * control and redraws. Selection changes come from TestValue, from the AutomaticTestValue timer
 * stepping CustomAutoUpdateTestValue, and from the add and remove commands. Initialise loads saved
 * entries on the UI dispatcher after construction.
 */
using Racelogic.Core;
using Racelogic.Core.Win;
using Racelogic.Permissions;
using Racelogic.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xaml;
using System.Xml.Linq;
using ZenveTec.Properties;
using ZenveTec.Settings;
using Helper = ZenveTec.Settings.Helper;
using Point = System.Windows.Point;
using RacelogicCommand = Racelogic.Core.Win.RacelogicCommand;
using Size = System.Windows.Size;

namespace ZenveTec
{
    public partial class RangeElement : Element, ISupportsAutoTestValue, IUndo, IRangeElement, ISceneElement
    {
        #region Fields & Delegates

        /// <summary>
        /// Shared by every Range instance and passed by ref to GetUniqueSaveName with the "Range_"
        /// prefix; CarouselCount does the same for carousels with "Carousel_".
        /// </summary>
        internal static int Count;
        internal static int CarouselCount;
        private AutoTestValue automaticTestValue;
        /// <summary>
        /// Carousel step interval in seconds; AutomaticTestValue multiplies it by 1000 when it
        /// builds the timer.
        /// </summary>
        private int carouselChangeTimeSeconds = FileRoutines.Save.DefaultCarouselChangeTimeSeconds;
        internal Point DefaultChildLocation = new Point(0, 0);
        /// <summary>
        /// Direction flag for the Range auto cycle, which walks up the entries and back down again.
        /// </summary>
        private bool IncreaseTestValue = true;
        private bool isLinearRange;
        /// <summary>
        /// Some code writes this field directly, bypassing the setter's event rewiring and redraw,
        /// so that ExecuteRemoveRange picks it up as the entry to delete.
        /// </summary>
        private RangeChildElement selectedRange;
        private double testValue;

        #endregion Fields & Delegates

        #region Constructors

        /// <summary>
        /// Only Range and Carousel are accepted; any other type throws ArgumentException. A Range
        /// keeps its DefaultRange outside Ranges, while a Carousel has no default and stores its
        /// first child, built from the given image, as Ranges[0].
        /// </summary>
        internal RangeElement(ElementType elementType = ElementType.Range, string backgroundAndFirstRangeImage = null)
            : base(elementType)
        {
            switch (elementType)
            {
                case ElementType.Range:
                case ElementType.Carousel:
                    TypeFaceOptions = new TypeFaceOptions(Parameter);
                    // Linear ranges are offered only when this function is registered;
                    // IsLinearRange reads false otherwise, whatever was stored.
                    SupportsLinearRange = RegisteredFunctions.IsRegistered(RegisteredFunction.ZenveTec_RangeElementLinearRange);
                    SaveName = GetUniqueSaveName();
                    Ranges = new List<RangeChildElement>();
                    if (elementType == ElementType.Range)
                    {
                        DefaultRange = new RangeChildElement(this, true);
                        selectedRange = DefaultRange;
                        // Subscribing here lets later edits to the first selected child reach the
                        // control and the redraw logic; the SelectedRange setter moves this
                        // subscription on each change.
                        selectedRange.PropertyChanged += SelectedRangePropertyChanged;
                    }
                    else
                    {
                        Ranges.Add(new RangeChildElement(this, true, backgroundAndFirstRangeImage));
                        selectedRange = Ranges[0];
                        selectedRange.PropertyChanged += SelectedRangePropertyChanged;
                    }

                    AddRange = new RacelogicCommand(ExecuteAddRange, CanAddRange);
                    RemoveRange = new RacelogicCommand(ExecuteRemoveRange, CanRemoveRange);

                    // Font changes go through InvalidateVisualRequired, which reports the change
                    // and re-checks that the selected text still fits.
                    TypeFaceOptions.PropertyChanged += InvalidateVisualRequired;
                    DynamicRange = new RangeChildElementControl(this);
                    DynamicRange.PropertyChanged += DynamicRangePropertyChanged;
                    if (elementType == ElementType.Carousel)
                    {
                        // A carousel shows images, so its control is resizable from the start.
                        DynamicRange.SetCanResize(true);
                        // The background is set only when the file exists; the overridden setter
                        // also builds CarouselBackgroundImageSource.
                        if (File.Exists(backgroundAndFirstRangeImage))
                        {
                            BackgroundImage = backgroundAndFirstRangeImage;
                        }
                    }

                    InitializeComponent();
                    // The control starts at 60 by 60 until a selected child supplies its own size.
                    DynamicRange.Width = DynamicRange.Height = 60;
                    break;

                default:
                    throw new ArgumentException(
                        $@"RangeElement(Settings.ElementType elementType) : elementType expected : Range or Carousel, Actual : {elementType}",
                        nameof(elementType));
            }
        }

        #endregion Constructors

        #region Properties

        public ICommand AddRange { get; private set; }

        /// <summary>
        /// Built lazily. A Range steps every 100 units and a Carousel every
        /// CarouselChangeTimeSeconds * 1000, so 5 seconds gives 5000. The setter of
        /// CarouselChangeTimeSeconds nulls the field so that the next read rebuilds it with the new
        /// interval.
        /// </summary>
        public AutoTestValue AutomaticTestValue
        {
            get
            {
                return automaticTestValue ?? (automaticTestValue = ElementType == ElementType.Range
                    ? new AutoTestValue(CustomAutoUpdateTestValue, 100)
                    : new AutoTestValue(CustomAutoUpdateTestValue, CarouselChangeTimeSeconds * 1000));
            }
        }

        /// <summary>
        /// A new list is built on every read: for a Range, DefaultRange comes first and then
        /// Ranges, so three extra entries give four items with the default at index 0. For a
        /// Carousel it is just Ranges. Reading it has a side effect: if nothing is selected, the
        /// first item becomes SelectedRange.
        /// </summary>
        public ReadOnlyCollection<RangeChildElement> AvailableRanges
        {
            get
            {
                List<RangeChildElement> availableRange;

                if (ElementType == ElementType.Range)
                {
                    availableRange = new List<RangeChildElement>(Ranges.Count + 1) { DefaultRange };
                }
                else
                {
                    availableRange = new List<RangeChildElement>(Ranges.Count);
                }

                foreach (RangeChildElement range in Ranges)
                {
                    availableRange.Add(range);
                }

                if (selectedRange == null && availableRange.Count > 0)
                {
                    SelectedRange = availableRange[0];
                }

                return new ReadOnlyCollection<RangeChildElement>(availableRange);
            }
        }

        public string CarouselBackgroundImage => backgroundImage;

        public ImageSource CarouselBackgroundImageSource { get; private set; }

        /// <summary>
        /// Overridden so that the cached image source used for carousel thumbnails always tracks
        /// the path.
        /// </summary>
        public override string BackgroundImage
        {
            get => base.BackgroundImage;
            set
            {
                base.BackgroundImage = value;
                CarouselBackgroundImageSource = GetImageSource(CarouselBackgroundImage);
            }
        }

        public int CarouselChangeTimeSeconds
        {
            get => carouselChangeTimeSeconds;
            set
            {
                if (value != carouselChangeTimeSeconds)
                {
                    carouselChangeTimeSeconds = value;
                    RaisePropertyChanged(nameof(CarouselChangeTimeSeconds));
                    automaticTestValue = null;
                }
            }
        }

        public RangeChildElement DefaultRange { get; private set; }

        /// <summary>
        /// The carousel loop starts at 1, so its background entry is never reported. A header line
        /// is added once, before the first failure, and each failing entry follows as "Default -
        /// ..." for index 0 or "n - ..." otherwise. For example, a Range whose entries 0 and 2 fail
        /// yields the header, "Default - error" and "2 - error".
        /// </summary>
        public override string ErrorString
        {
            get
            {
                StringBuilder error = new StringBuilder(base.ErrorString);
                bool rangeError = false;
                for (int i = ElementType == ElementType.Carousel ? 1 : 0; i < AvailableRanges.Count; i++)
                {
                    if (!AvailableRanges[i].IsOkToSave)
                    {
                        if (rangeError == false)
                        {
                            rangeError = true;
                            error.AppendLine(Properties.Resources.RangeErrors);
                        }

                        error.AppendLine(
                            $"{(i == 0 ? Properties.Resources.Default : i.ToString())} - {AvailableRanges[i].ErrorString}");
                    }
                }

                return error.ToString();
            }
        }

        /// <summary>
        /// Reports a change if any available entry changed; otherwise the base flag decides, and
        /// the type face options are checked only when the base reports no change.
        /// </summary>
        public override bool HasChanged
        {
            get
            {
                //Test is the ranges
                foreach (RangeChildElement availableRange in AvailableRanges.Where(r => r.HasChanged))
                {
                    return true;
                }

                return !base.HasChanged ? TypeFaceOptions.HasChanged : true;
            }

            protected set => base.HasChanged = value;
        }

        /// <summary>
        /// Every set, even one that repeats the current value, deselects DynamicRange, so selecting
        /// or deselecting the element drops any child-level selection.
        /// </summary>
        public override bool IsSelected
        {
            get => base.IsSelected;

            set
            {
                if (value != base.IsSelected)
                {
                    base.IsSelected = value;
                }

                if (DynamicRange != null)
                {
                    DynamicRange.IsSelected = false;
                }
            }
        }

        public TypeFaceOptions TypeFaceOptions { get; private set; }

        public ICommand RemoveRange { get; private set; }

        /// <summary>
        /// A null value falls back to DefaultRange, and for a carousel the result stays null, which
        /// removes the adorner. Otherwise the event subscription moves to the new child, its
        /// location and size are copied onto DynamicRange, and the adorner is rebuilt so it wraps
        /// the control at its new geometry.
        /// </summary>
        public RangeChildElement SelectedRange
        {
            get => selectedRange;
            set
            {
                if (value != selectedRange)
                {
                    if (selectedRange != null)
                    {
                        selectedRange.PropertyChanged -= SelectedRangePropertyChanged;
                    }

                    selectedRange = value ?? DefaultRange;
                    if (selectedRange == null)
                    {
                        SelectedRangeImage = null;
                        RemoveDynamicLayerAdorner();
                    }
                    else
                    {
                        SelectedRangeImage = value.DisplayType == RangeDisplayType.Text ? null : GetImageSource(value.BackgroundImage);

                        selectedRange.PropertyChanged += SelectedRangePropertyChanged;
                        DynamicRange.SetLocation(selectedRange.Location);
                        DynamicRange.Width = selectedRange.Size.Width;
                        DynamicRange.Height = selectedRange.Size.Height;

                        AddDynamicLayerAdorner();

                        DynamicLayerAdorner?.InvalidateVisual();
                        if (ElementType == ElementType.Carousel)
                        {
                            // For a carousel the first entry is the background: selecting it makes
                            // the element opaque and hides the control, and any other entry does
                            // the reverse. SupressIHasChanged is held true only around these two
                            // writes.
                            SupressIHasChanged = true;
                            IsBackgroundTransparent = SelectedRange != AvailableRanges.First();
                            DynamicRange.Visibility = IsBackgroundTransparent ? Visibility.Visible : Visibility.Collapsed;
                            SupressIHasChanged = false;
                        }
                    }

                    RaisePropertyChanged(nameof(SelectedRange));
                }
            }
        }

        /// <summary>
        /// The first entry in Ranges whose inclusive bounds contain the value wins, so list order
        /// settles overlaps; the default is never tested and is used only when nothing matches.
        /// With entries [0,10] and [10,20], a value of 10 selects the first entry.
        /// </summary>
        public double TestValue
        {
            get => testValue;
            set
            {
                if (value != testValue)
                {
                    testValue = value;
                    RaisePropertyChanged(nameof(TestValue));
                    RangeChildElement newRange = DefaultRange;
                    foreach (RangeChildElement range in Ranges.Where(i => i.Range.Minimum <= value && i.Range.Maximum >= value))
                    {
                        newRange = range;
                        break;
                    }

                    // Looking the match up in AvailableRanges keeps selection going through the
                    // same list the designer binds to; for a carousel with no default range, an
                    // unmatched value clears the selection.
                    SelectedRange = newRange == null ? null : AvailableRanges[AvailableRanges.IndexOf(newRange)];
                    // The selected entry may have changed what is drawn, so the element is redrawn
                    // after the selection update.
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// The setter compares against the stored flag, not the getter. Turning it on redistributes
        /// the bounds at once; turning it off leaves them as they are.
        /// </summary>
        public bool IsLinearRange
        {
            get => SupportsLinearRange && isLinearRange;
            set
            {
                if (value != isLinearRange)
                {
                    isLinearRange = value;
                    RaisePropertyChanged(nameof(IsLinearRange));
                    HasChanged = true;

                    if (value)
                    {
                        SetLinearRanges();
                    }
                }
            }
        }

        /// <summary>
        /// The base checks must pass first; only then are the child entries examined.
        /// </summary>
        public override bool IsOkToSave
        {
            get
            {
                bool allFine = base.IsOkToSave;
                if (allFine)
                {
                    foreach (RangeChildElement range in AvailableRanges.Where(i => !i.IsOkToSave))
                    {
                        // For a carousel only the first entry may fail the check. A failing first
                        // entry is skipped and later entries are still looked at.
                        if (ElementType == ElementType.Carousel && range == AvailableRanges.First())
                        {
                            continue;
                        }

                        allFine = false;
                        break;
                    }
                }

                return allFine;
            }
        }

        public bool SupportsLinearRange { get; private set; }

        /// <summary>
        /// Grows the base minimum so that every child's right and bottom edge stays inside. A child
        /// at (10,20) of size 50x30 forces at least 60x50.
        /// </summary>
        internal override Size MinimumSize
        {
            get
            {
                double width = base.MinimumSize.Width;
                double height = base.MinimumSize.Height;
                foreach (RangeChildElement range in AvailableRanges)
                {
                    width = Math.Max(width, range.Location.X + range.Size.Width);
                    height = Math.Max(height, range.Location.Y + range.Size.Height);
                }

                return new Size(width, height);
            }
        }

        /// <summary>
        /// The single on-canvas control that is reused for whichever child is selected.
        /// </summary>
        private RangeChildElementControl DynamicRange { get; set; }

        /// <summary>
        /// Every entry except the Range default; for a carousel, index 0 is the background entry.
        /// </summary>
        private List<RangeChildElement> Ranges { get; set; }

        IParameterProperties IRangeElement.Parameter => Parameter;

        Settings.TypeFaceOptions IRangeElement.TypeFaceOptions => TypeFaceOptions;

        IReadOnlyList<IRangeChild> IRangeElement.AvailableRanges => AvailableRanges;

        /// <summary>
        /// This is -1 when nothing is selected, because IndexOf finds no match.
        /// </summary>
        int IRangeElement.SelectedRangeIndex => AvailableRanges.IndexOf(SelectedRange);

        #endregion Properties

        #region Methods

        /// <summary>
        /// Draws the selected child at the origin of the control's own context. Text is drawn with
        /// a clone of the type face that carries the child's colour, so the element's own options
        /// stay unchanged, and the control is resized to the measured text. An image is drawn at
        /// the child's size from the cached SelectedRangeImage, but only when its file exists.
        /// DynamicLayerAdorner must be set, because it is invalidated unconditionally.
        /// </summary>
        internal static void RenderDynamicChild(RangeElement element, DrawingContext drawingContext)
        {
            if (element.SelectedRange?.DisplayType == RangeDisplayType.Text)
            {
                TypeFaceOptions typeFace = element.TypeFaceOptions.Clone();
                typeFace.Colour = element.SelectedRange.Colour;
                FormattedText formattedText = TextElement.GetFormattedText(element.SelectedRange.Text, typeFace, out double textWidth,
                    out double textHeight);
                element.DynamicRange.Width = textWidth;
                element.DynamicRange.Height = textHeight;
                drawingContext.DrawText(formattedText, new Point(0, 0));
            }
            else
            {
                if (File.Exists(element.selectedRange?.BackgroundImage))
                {
                    drawingContext.DrawImage(element.SelectedRangeImage,
                        new Rect(new Point(0, 0), element.selectedRange.Size));
                }
            }

            element.DynamicLayerAdorner.InvalidateVisual();
        }

        /// <summary>
        /// After the base restores the element, each child first goes back to its recorded
        /// OriginalSize if it has one, and is then rescaled and moved against the element's
        /// OriginalSize, which must have a value here. The selected child's new geometry is copied
        /// onto the control so the two stay aligned.
        /// </summary>
        protected override void ExecuteReturnToOriginalSize(object param)
        {
            base.ExecuteReturnToOriginalSize(param);
            if (AvailableRanges != null && AvailableRanges.Count > 0)
            {
                foreach (RangeChildElement range in AvailableRanges)
                {
                    if (range.OriginalSize.HasValue)
                    {
                        range.Size = range.OriginalSize.Value;
                    }

                    ReturnChildToOriginalSize(OriginalSize.Value, range.Size, range.Location, out Size size,
                        out Point location);
                    range.Location = location;
                    range.Size = size;

                    if (range == SelectedRange)
                    {
                        DynamicRange.SetLocation(location);
                        DynamicRange.Size = size;
                    }
                }
            }
        }

        /// <summary>
        /// Runs only once the element has an adorner layer. With a control present, the base runs,
        /// the adorner is rebuilt, and the base runs again.
        /// </summary>
        protected override void ElementLayoutUpdated(object sender, EventArgs e)
        {
            if (AdornerLayer.GetAdornerLayer(this) != null)
            {
                if (DynamicRange != null)
                {
                    base.ElementLayoutUpdated(sender, e);
                    AddDynamicLayerAdorner();
                }

                base.ElementLayoutUpdated(sender, e);
            }
        }

        /// <summary>
        /// Draws only the last available entry, offset by the given location. Text uses the
        /// element's type face as it is, not the child's colour, and display types other than text
        /// and image draw nothing.
        /// </summary>
        protected override void GetDynamicLayerImage(DrawingContext ctx, Point location)
        {
            RangeChildElement child = AvailableRanges[AvailableRanges.Count - 1];
            switch (child.DisplayType)
            {
                case RangeDisplayType.Text:
                    FormattedText formattedText = TextElement.GetFormattedText(child.Text, TypeFaceOptions, out double width, out double height);
                    ctx.DrawText(formattedText, new Point(child.Location.X + location.X, child.Location.Y + location.Y));
                    break;

                case RangeDisplayType.Image:
                    ImageSource image = GetImageSource(child.BackgroundImage);
                    ctx.DrawImage(image,
                        new Rect(new Point(child.Location.X + location.X, child.Location.Y + location.Y), child.Size));
                    break;
            }
        }

        /// <summary>
        /// A carousel thumbnail is just its background image at the element size, so
        /// addDynamicLayer has no effect for carousels.
        /// </summary>
        protected internal override void GetThumbnailImage(DrawingContext ctx, bool addDynamicLayer, out double width,
            out double height, Point location = default)
        {
            if (ElementType == ElementType.Range)
            {
                base.GetThumbnailImage(ctx, addDynamicLayer, out width, out height, location);
            }
            else
            {
                ctx.DrawImage(CarouselBackgroundImageSource, new Rect(location, Size));
                width = Size.Width;
                height = Size.Height;
            }
        }

        /// <summary>
        /// Invalidating the control after the base render keeps the child drawing in step with the
        /// element.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            DynamicRange.InvalidateVisual();
        }

        /// <summary>
        /// The prefix and counter depend on the type; the constructor calls this after the base has
        /// set ElementType.
        /// </summary>
        protected internal override string GetUniqueSaveName(List<Element> elements = null)
        {
            return ElementType == ElementType.Range
                ? GetUniqueSaveName("Range_", ref Count, elements)
                : GetUniqueSaveName("Carousel_", ref CarouselCount, elements);
        }

        /// <summary>
        /// Uses the same right and bottom edge extension as MinimumSize, starting from the base
        /// image minimum instead.
        /// </summary>
        protected internal override Size MinimumImageSize
        {
            get
            {
                Size size = base.MinimumImageSize;
                foreach (RangeChildElement range in AvailableRanges)
                {
                    if (range.Size.Width + range.Location.X > size.Width)
                    {
                        size.Width = range.Size.Width + range.Location.X;
                    }

                    if (range.Size.Height + range.Location.Y > size.Height)
                    {
                        size.Height = range.Size.Height + range.Location.Y;
                    }
                }

                return size;
            }
        }

        /// <summary>
        /// Clears the same three sources that HasChanged reads: the base flag, the type face
        /// options and each child entry.
        /// </summary>
        internal override void ClearHasChanged()
        {
            base.ClearHasChanged();
            TypeFaceOptions.ClearHasChanged();
            foreach (RangeChildElement range in AvailableRanges)
            {
                range.ClearHasChanged();
            }
        }

        /// <summary>
        /// Everything runs synchronously on the UI dispatcher. For a Range, ranges[0] becomes the
        /// default entry; the loop starts at 1, so ranges[0] is never added to Ranges. A given
        /// selectedRange index is looked up in AvailableRanges, so for a Range index 0 means the
        /// default.
        /// </summary>
        internal void Initialise(Point location, bool isTransparent, string background, XAttribute group,
            string dataSource, string font, List<RangeChildElement> ranges,
            List<VciBin> vciBins, Size? size = null, int? selectedRange = null, int carouselChangeTime = FileRoutines.Save.DefaultCarouselChangeTimeSeconds, string obdPid = null)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsInitialising = true;
                Helper.SetFont(font, TypeFaceOptions);
                IsInitialising = false;
                LoadDefaultProperties(location, background, isTransparent, dataSource, group, vciBins, size, obdPid);
                if (size != null)
                {
                    // When a size is given, existing entries are removed last-first through the
                    // RemoveRange command. The field is written through this. because the int?
                    // parameter of the same name hides it here.
                    while (Ranges.Count > 0)
                    {
                        this.selectedRange = Ranges[Ranges.Count - 1];
                        RemoveRange.Execute(null);
                    }

                    DefaultRange = null;
                }

                IsInitialising = true;
                if (ElementType == ElementType.Range)
                {
                    DefaultRange = ElementType == ElementType.Range
                        ? new RangeChildElement(this, ranges[0], true)
                        : new RangeChildElement(this, true);

                    SelectedRange = DefaultRange;
                }

                for (int i = 1; i < ranges.Count; i++)
                {
                    Ranges.Add(new RangeChildElement(this, ranges[i], false));
                }

                // Here selectedRange is the int? parameter, not the field.
                if (selectedRange != null)
                {
                    SelectedRange = AvailableRanges[selectedRange.Value];
                }

                if (ElementType == ElementType.Carousel)
                {
                    // A carousel always starts on its background entry, overriding any saved
                    // selected index.
                    SelectedRange = AvailableRanges[0];
                    CarouselChangeTimeSeconds = carouselChangeTime;
                }

                // These notifications are raised only after IsInitialising is cleared, so bindings
                // and command states refresh once with the loaded entries.
                IsInitialising = false;
                RaisePropertyChanged(nameof(AvailableRanges));
                CommandManager.InvalidateRequerySuggested();
                InvalidateVisual();
            });
        }

        /// <summary>
        /// Copies another element by feeding its settings through the full Initialise. The
        /// XAttribute group is passed as null and the empty string is passed as the data source.
        /// Because size is null, the entries already held here are kept. Parameter properties and
        /// the width and height are copied afterwards, in a second dispatcher call.
        /// </summary>
        internal void Initialise(Point newLocation, RangeElement rangeElement)
        {
            bool isTransparent = rangeElement.IsBackgroundTransparent;
            string backgroundImage = rangeElement.BackgroundImage;
            string group = "";
            string font = Helper.GetFontName(rangeElement.TypeFaceOptions);

            List<RangeChildElement> ranges = rangeElement.AvailableRanges.ToList();
            int carouselChangeTime = rangeElement.CarouselChangeTimeSeconds;
            Initialise(newLocation, isTransparent, backgroundImage, null, group, font, ranges, null,
                null, null, carouselChangeTime);
            Application.Current.Dispatcher.Invoke(() =>
            {
                LoadParameterProperties("", null, rangeElement.Parameter, null);
                Width = rangeElement.Width;
                Height = rangeElement.Height;
            });
        }

        /// <summary>
        /// Ignored while initialising; otherwise the change is raised under the original property
        /// name and the text fit is checked again.
        /// </summary>
        internal void InvalidateVisualRequired(object sender, PropertyChangedEventArgs e)
        {
            if (!IsInitialising)
            {
                RaiseOnHasChanged(e.PropertyName);
                CheckTextFits();
            }
        }

        /// <summary>
        /// Does nothing unless the element is selected. Setting TestValue to 0 runs the matching
        /// only when the value was not already 0; the default entry is then selected explicitly,
        /// and the next auto cycle starts upward.
        /// </summary>
        public void ResetTestValue(bool elementIsSelected)
        {
            if (elementIsSelected)
            {
                double min = double.MaxValue;
                double max = double.MinValue;
                foreach (RangeChildElement range in Ranges)
                {
                    min = Math.Min(min, range.Range.Minimum);
                    max = Math.Max(max, range.Range.Maximum);
                }

                TestValue = 0;
                IncreaseTestValue = true;
                SelectedRange = DefaultRange;
            }
        }

        /// <summary>
        /// Steps the selection directly, without touching TestValue. A Range bounces between its
        /// ends and holds each end for one extra tick: with three entries it goes 0,1,2,2,1,0,0,1.
        /// A Carousel wraps: 0,1,2,0.
        /// </summary>
        private void CustomAutoUpdateTestValue()
        {
            int index = selectedRange == null ? 0 : AvailableRanges.IndexOf(selectedRange);
            if (ElementType == ElementType.Range)
            {
                if (IncreaseTestValue)
                {
                    if (index < AvailableRanges.Count - 1)
                    {
                        index++;
                    }
                    else
                    {
                        IncreaseTestValue = false;
                    }
                }
                else if (index > 0)
                {
                    index--;
                }
                else
                {
                    IncreaseTestValue = true;
                }
            }
            else
            {
                index = index < AvailableRanges.Count - 1 ? index + 1 : 0;
            }

            SelectedRange = AvailableRanges[index];
        }

        /// <summary>
        /// Measures the selected entry's text at the given font size and sets TooWide and/or
        /// TooTall when the text's far edge passes the element size. For example, at x 10 a text 95
        /// wide overflows a 100 wide element.
        /// </summary>
        private static TextStatus DoesTextFit(RangeElement rangeElement, int sizeOfFont, double xPos, double yPos)
        {
            TextStatus status = TextStatus.Fits;
            TextElement.GetFormattedText(rangeElement.SelectedRange.Text, rangeElement.TypeFaceOptions, out double measureWidth,
                out double measureHeight, false, sizeOfFont);
            if (xPos + measureWidth > rangeElement.Size.Width)
            {
                status |= TextStatus.TooWide;
            }

            if (yPos + measureHeight > rangeElement.Size.Height)
            {
                status |= TextStatus.TooTall;
            }

            return status;
        }

        /// <summary>
        /// Positions are truncated to whole pixels. Width is fixed first: the text moves left one
        /// pixel at a time until x reaches 0, and only then does the font shrink one step at a
        /// time. Height is then handled the same way using y. Both loops stop at font size 0.
        /// </summary>
        private static void MakeTextFit(RangeElement rangeElement)
        {
            int fontSize = rangeElement.TypeFaceOptions.Size;
            int newFontSize = fontSize;
            int xPos = (int)rangeElement.SelectedRange.Location.X;
            int yPos = (int)rangeElement.SelectedRange.Location.Y;
            TextStatus status = DoesTextFit(rangeElement, newFontSize, xPos, yPos);

            if (status == TextStatus.Fits)
            {
                return;
            }

            while (status != TextStatus.Fits && (status & TextStatus.TooWide) == TextStatus.TooWide &&
                   newFontSize > 0)
            {
                if (xPos > 0)
                {
                    xPos--;
                }
                else
                {
                    newFontSize--;
                }

                status = DoesTextFit(rangeElement, newFontSize, xPos, yPos);
            }

            // Shrinking the font here cannot make the text wider, so width does not need to be
            // checked again in this loop.
            while ((status & TextStatus.TooTall) == TextStatus.TooTall && newFontSize > 0)
            {
                if (yPos > 0)
                {
                    yPos--;
                }
                else
                {
                    newFontSize--;
                }

                status = DoesTextFit(rangeElement, newFontSize, xPos, yPos);
            }

            // The new size and position are applied from a pool task that invokes back onto the UI
            // thread, not within this call.
            Task.Run(() => SetNewFontSizeToMakeTextFit(rangeElement, newFontSize, xPos, yPos));
        }

        /// <summary>
        /// Changing the font size raises the type face change handler, and the closing
        /// CheckTextFits repeats the whole fit process until the text fits.
        /// </summary>
        private static void SetNewFontSizeToMakeTextFit(RangeElement rangeElement, int newFontSize, int xPos, int yPos)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                rangeElement.TypeFaceOptions.Size = newFontSize;
                rangeElement.DynamicRange.SetLocation(new Point(xPos, yPos));
                rangeElement.SelectedRange.Location = new Point(xPos, yPos);

                rangeElement.CheckTextFits();
            });
        }

        /// <summary>
        /// SelectedRange must be non-null. Its text is measured whatever its display type. Fitting
        /// text only triggers a redraw, while overflow queues MakeTextFit at ApplicationIdle
        /// priority.
        /// </summary>
        private void CheckTextFits()
        {
            if (DoesTextFit(this, TypeFaceOptions.Size, SelectedRange.Location.X, SelectedRange.Location.Y) ==
                TextStatus.Fits)
            {
                Dispatcher.Invoke(InvalidateVisual);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => MakeTextFit(this), DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// Any existing adorner is removed first, so at most one is attached. Nothing is added
        /// while GetAdornerLayer finds no layer for the element.
        /// </summary>
        internal override void AddDynamicLayerAdorner()
        {
            if (DynamicLayerAdorner != null)
            {
                RemoveDynamicLayerAdorner();
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                DynamicLayerAdorner = new DynamicAdorner(this, DynamicRange);
                layer.Add(DynamicLayerAdorner);
            }
        }

        private bool CanAddRange(object param)
        {
            return true;
        }

        /// <summary>
        /// The Range default entry, or a carousel's background entry Ranges[0], can never be
        /// removed.
        /// </summary>
        private bool CanRemoveRange(object param)
        {
            return ElementType == ElementType.Range ? SelectedRange != DefaultRange : SelectedRange != Ranges[0];
        }

        /// <summary>
        /// Copies size, location and background image edits made on the control into the selected
        /// child.
        /// </summary>
        private void DynamicRangePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(RangeChildElementControl.IsSelected):
                    // Clicking the child of an unselected element selects the element through the
                    // SceneCanvas resource. The control's IsSelected is set back afterwards
                    // because the element's IsSelected setter clears it whenever it runs.
                    if (DynamicRange.IsSelected && IsSelected == false)
                    {
                        SceneCanvas sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
                        sceneCanvas.SelectedElement = this;
                        DynamicRange.IsSelected = true;

                        SelectedRange = AvailableRanges[0];
                    }
                    break;

                case nameof(RangeChildElementControl.Size):
                    if (SelectedRange != null)
                    {
                        SelectedRange.Size = new Size(DynamicRange.Width, DynamicRange.Height);
                    }
                    break;

                case nameof(RangeChildElementControl.Location):
                    if (SelectedRange != null)
                    {
                        SelectedRange.Location = new Point(DynamicRange.Location.X, DynamicRange.Location.Y);
                    }
                    break;

                case nameof(RangeChildElementControl.BackgroundImage):
                    if (SelectedRange != null)
                    {
                        SelectedRange.BackgroundImage = DynamicRange.BackgroundImage;
                    }
                    break;
            }
        }

        /// <summary>
        /// The optional parameter is passed on as a string to the new child. A carousel entry with
        /// no background image is removed straight away. Otherwise the new entry is selected and
        /// given bounds, either by the linear split or by extending from the previous entry.
        /// </summary>
        private void ExecuteAddRange(object param)
        {
            Ranges.Add(new RangeChildElement(this, param as string));
            if (ElementType == ElementType.Carousel && string.IsNullOrWhiteSpace(Ranges.Last().BackgroundImage))
            {
                ExecuteRemoveRange(Ranges.Last());
            }
            else
            {
                RaisePropertyChanged(nameof(AvailableRanges));
                SelectedRange = Ranges[Ranges.Count - 1];

                if (IsLinearRange)
                {
                    SetLinearRanges();
                }
                else
                {
                    SetNewRangeMinMax();
                }

                RaiseOnHasChanged("Range.Added");
            }
        }

        /// <summary>
        /// Removes the given RangeChildElement, or the current selection if none is given.
        /// Selection moves to DefaultRange first, so the setter unsubscribes from the entry being
        /// removed. SetLinearRanges does nothing unless linear mode is on.
        /// </summary>
        private void ExecuteRemoveRange(object param)
        {
            RangeChildElement deletionElement;
            if (param is RangeChildElement param1)
            {
                deletionElement = param1;
            }
            else
            {
                deletionElement = selectedRange;
            }

            SelectedRange = DefaultRange;
            Ranges.Remove(deletionElement);
            RaisePropertyChanged(nameof(AvailableRanges));
            SetLinearRanges();
            RaiseOnHasChanged("Range.Removed");
        }

        /// <summary>
        /// The reference is cleared only when the layer is found; otherwise the adorner field is
        /// left as it is.
        /// </summary>
        internal override void RemoveDynamicLayerAdorner()
        {
            if (DynamicLayerAdorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    layer.Remove(DynamicLayerAdorner);
                    DynamicLayerAdorner.RemoveChild();
                    DynamicLayerAdorner = null;
                }
            }
        }

        /// <summary>
        /// Cached image for the selected child, rebuilt when the selection changes or the child's
        /// background image changes.
        /// </summary>
        private ImageSource SelectedRangeImage { get; set; }

        /// <summary>
        /// Only display type, size, background image, range and colour changes trigger a redraw
        /// here. Text changes leave the redraw to CheckTextFits. Every change is still reported as
        /// "Range " plus the property name.
        /// </summary>
        private void SelectedRangePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            bool update = true;
            switch (e.PropertyName)
            {
                case nameof(RangeChildElement.DisplayType):
                    // Only image entries can be resized. Toggling IsSelected off and on makes the
                    // control take up the new resize setting.
                    DynamicRange.SetCanResize(selectedRange.DisplayType == RangeDisplayType.Image);
                    DynamicRange.IsSelected = false;
                    DynamicRange.IsSelected = true;
                    break;

                case nameof(RangeChildElement.Size):
                    DynamicRange.Width = selectedRange.Size.Width;
                    DynamicRange.Height = selectedRange.Size.Height;
                    break;

                case nameof(RangeChildElement.BackgroundImage):
                    SelectedRangeImage = GetImageSource(selectedRange.BackgroundImage);
                    break;

                case nameof(RangeChildElement.Text):
                    update = false;
                    CheckTextFits();
                    break;

                case nameof(RangeChildElement.Range):
                    if (IsLinearRange)
                    {
                        SetLinearRanges();
                    }
                    break;

                case nameof(RangeChildElement.Colour):
                    // Only the default entry's colour is copied to the element's type face.
                    if (selectedRange == DefaultRange)
                    {
                        TypeFaceOptions.Colour = selectedRange.Colour;
                    }
                    break;

                case nameof(RangeChildElement.Location):
                    update = false;
                    break;

                default:
                    update = false;
                    break;
            }

            if (update)
            {
                InvalidateVisual();
            }

            RaiseOnHasChanged("Range " + e.PropertyName);
        }

        /// <summary>
        /// Splits the default entry's span evenly across the other entries in list order. With a
        /// default of 0–100 and four available entries, count is 3 and the interval is 33.33,
        /// giving [0,33.33], [33.33,66.67] and [66.67,100]. Math.Min caps the last maximum at the
        /// default maximum so rounding cannot push it past.
        /// </summary>
        private void SetLinearRanges()
        {
            if (IsLinearRange)
            {
                int count = AvailableRanges.Count - 1;
                if (count > 0)
                {
                    double interval = (DefaultRange.Range.Maximum - DefaultRange.Range.Minimum) / count;
                    double minimum = DefaultRange.Range.Minimum;
                    foreach (RangeChildElement range in AvailableRanges.Where(r => r != DefaultRange))
                    {
                        range.Range.Minimum = minimum;
                        range.Range.Maximum = Math.Min(DefaultRange.Range.Maximum, minimum += interval);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when there are more than two entries. The new last entry starts at the
        /// previous entry's maximum and spans the same width, so a previous [10,20] gives [20,30].
        /// </summary>
        private void SetNewRangeMinMax()
        {
            if (AvailableRanges.Count > 2)
            {
                var secondLastRange = AvailableRanges[AvailableRanges.Count - 2].Range;
                var lastRange = AvailableRanges[AvailableRanges.Count - 1];
                lastRange.Range.Maximum = secondLastRange.Maximum + (secondLastRange.Maximum - secondLastRange.Minimum);
                lastRange.Range.Minimum = secondLastRange.Maximum;
            }
        }

        #endregion Methods
    }
}
