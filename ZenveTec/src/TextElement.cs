/*
 * Defines a canvas text element that shows either a fixed label typed by the user or a live
 * data-source value drawn from a template string of zeros, signs and separators sized like the
 * real value. Parameter, format and typeface changes all funnel into CheckTextFits, which redraws
 * when the text fits the scene canvas and otherwise runs MakeTextFit to nudge the element left or
 * up and shrink its font. OnRender measures the display text, draws it as a static label or
 * character by character as dynamic text, and sizes the element to the result. Dynamic sources
 * also get an adorner layer. Lap-timing sources may get an alternate display. While IsInitialising
 * is set, fit checks and format resets are skipped so loaded settings survive until the first
 * layout pass with an adorner layer ends initialisation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using System.Xml.Linq;
using VBoxVideo.Shared;
using Racelogic.Core;
using ZenveTec.Settings;
using static ZenveTec.Settings.Helper;

namespace ZenveTec
{
    public partial class TextElement : Element, IUndo, ITextElement
    {
        #region Constants

        /// <summary>
        /// Width that current track and scene names are padded to with spaces in
        /// GetStaticInformationTextToDisplay, so the reserved area covers the longest name.
        /// </summary>
        const int MaximumStaticInformationTextLength = 63;

        #endregion Constants

        #region Private member variables

        /// <summary>
        /// Lap-timing alternate display; created and dropped by CheckIfAlternateDisplayRequired and
        /// null for every other source.
        /// </summary>
        private AlternateDisplay alternateDisplay;
        /// <summary>
        /// True while the inline text editor is active for a static label; backing field for
        /// IsEditable.
        /// </summary>
        private bool isEditable;
        /// <summary>
        /// Shown in place of real text when IsDataSourceInvalid holds, and drawn in red by both
        /// render paths.
        /// </summary>
        const string InvalidDataSourceText = "----";

        /// <summary>
        /// Static and shared by every instance: the BackgroundColour setter overwrites it, so the
        /// last colour set on any element becomes the starting colour of later elements.
        /// </summary>
        private static Color DefaultBackgroundColour = Colors.Red;

        /// <summary>
        /// A new element starts with the localised Label resource, so it is never empty until the
        /// user clears it.
        /// </summary>
        private string text = Properties.Resources.Label;

        /// <summary>
        /// Adorner that exists only while a data source other than None is chosen and the element
        /// has an adorner layer; managed by CheckForDynamicText.
        /// </summary>
        private DynamicTextAdorner DynamicText;
        private Color backgroundColour = DefaultBackgroundColour;
        /// <summary>
        /// Source seen at the last ParameterSource change; Parameter_PropertyChanged compares it
        /// with the new source to decide whether formats are reset.
        /// </summary>
        private ParameterSourceType _oldParameterSource;

        /// <summary>
        /// Static counter shared by all text elements, passed by ref to GetUniqueSaveName to build
        /// "Text_" save names.
        /// </summary>
        internal static int Count = 0;

        #endregion Private member variables

        #region Constructor

        /// <summary>
        /// Notification is suppressed while the options objects are built and wired, so
        /// construction does not mark the element changed; InitializeComponent runs last, after the
        /// options exist.
        /// </summary>
        public TextElement() : base(ElementType.Text)
        {
            SupressIHasChanged = true;
            SaveName = GetUniqueSaveName(null);
            // Set before the Parameter handler is attached below, so this assignment does not run
            // Parameter_PropertyChanged or reset formats.
            Parameter.ParameterSource = ParameterSourceType.None;
            Parameter.PropertyChanged += Parameter_PropertyChanged;
            FormatOptions = new TextFormatOptions(this);
            FormatOptions.PropertyChanged += Options_PropertyChanged;
            // The typeface options take the element's Parameter, so they are built after the
            // parameter source has been set.
            TypeFaceOptions = new TypeFaceOptions(Parameter);
            TypeFaceOptions.PropertyChanged += Options_PropertyChanged;
            SupressIHasChanged = false;
            InitializeComponent();
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Explicit interface members hand the same objects to callers that only know ITextElement.
        /// </summary>
        Settings.TypeFaceOptions ITextElement.TypeFaceOptions { get => TypeFaceOptions; }
        ITextFormatOptions ITextElement.FormatOptions { get => FormatOptions; }
        IParameterProperties ITextElement.Parameter { get => Parameter; }
        IAlternateDisplay ITextElement.AlternateDisplay => AlternateDisplay;

        /// <summary>
        /// Setter is private: only CheckIfAlternateDisplayRequired replaces the display, and each
        /// replacement raises a property change.
        /// </summary>
        public AlternateDisplay AlternateDisplay
        {
            get { return alternateDisplay; }
            private set
            {
                alternateDisplay = value;
                RaisePropertyChanged("AlternateDisplay");
            }
        }

        /// <summary>
        /// A real change also resets change tracking on this element and its options through
        /// ClearHasChanged, so a colour change alone does not leave the element flagged as
        /// modified.
        /// </summary>
        public Color BackgroundColour
        {
            get { return backgroundColour; }
            set
            {
                if (value != backgroundColour)
                {
                    backgroundColour = value;
                    DefaultBackgroundColour = value;
                    RaisePropertyChanged("BackgroundColour");
                    ClearHasChanged();
                }
            }
        }

        /// <summary>
        /// Set once in the constructor; its PropertyChanged feeds Options_PropertyChanged, which
        /// forwards the change and rechecks the fit.
        /// </summary>
        public TextFormatOptions FormatOptions { get; private set; }

        /// <summary>
        /// Builds at most one message: a static label needs non-blank text, and a data source needs
        /// a parameter that reports IsOkToSave. A missing parameter and a parameter that is not OK
        /// to save both give the same ParameterNotSet message, and an empty string means no error.
        /// </summary>
        public override string ErrorString
        {
            get
            {
                StringBuilder errorString = new StringBuilder();
                if(this.Parameter.ParameterSource == ParameterSourceType.None)
                {
                    if (string.IsNullOrWhiteSpace(this.text))
                    {
                        errorString.AppendLine(Properties.Resources.TextCannotBeEmpty);
                    }
                }
                else if(this.Parameter.Parameter == null)
                {
                    errorString.AppendLine(Properties.Resources.ParameterNotSet);
                }
                else if(!this.Parameter.IsOkToSave)
                {
                    errorString.AppendLine(Properties.Resources.ParameterNotSet);
                }

                return errorString.ToString();
            }
        }

        /// <summary>
        /// Mirrors ErrorString: with no data source the text must not be null or whitespace,
        /// otherwise the parameter's own IsOkToSave decides.
        /// </summary>
        public override bool IsOkToSave
        {
            get
            {
                bool isOkToSave = false;
                if (this.Parameter.ParameterSource == ParameterSourceType.None)
                {
                    isOkToSave = !string.IsNullOrWhiteSpace(this.Text);
                }
                else
                {
                    isOkToSave = this.Parameter.IsOkToSave;
                }
                return isOkToSave;
            }
        }

        /// <summary>
        /// Deselecting the element also leaves edit mode, which releases the editor's mouse
        /// capture.
        /// </summary>
        public override bool IsSelected
        {
            get
            {   
                return base.IsSelected;
            }
            set
            {
                base.IsSelected = value;
                if (!value)
                    IsEditable = false;
            }
        }

        /// <summary>
        /// A real change pushes the new text to TypeFaceOptions.LabelText, then raises the property
        /// change, checks the fit, resets change tracking and finally raises a "Text" change
        /// notice, in that order.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                if (value != text)
                {
                    text = value;
                    TypeFaceOptions.LabelText = value;
                    RaisePropertyChanged("Text");
                    CheckTextFits();
                    ClearHasChanged();
                    RaiseOnHasChanged("Text");
                }
            }
        }

        /// <summary>
        /// Set once in the constructor; like FormatOptions, its changes run
        /// Options_PropertyChanged.
        /// </summary>
        public TypeFaceOptions TypeFaceOptions { get; private set; }

        /// <summary>
        /// The element cannot be resized by hand; OnRender sets Width and Height from the measured
        /// text.
        /// </summary>
        internal override bool CanResize => false;

        #endregion Public Properties

        #region Public override functions

        /// <summary>
        /// The getter always reports an opaque background; the setter still passes the value on to
        /// the base class.
        /// </summary>
        public override bool IsBackgroundTransparent
        {
            get => false;
            set => base.IsBackgroundTransparent = value;
        }

        #endregion Public override functions

        #region Internal Properties

        /// <summary>
        /// Turning edit mode on captures the mouse for the text editor, so the editor's mouse
        /// handlers keep receiving events while the user drags; turning it off releases the capture
        /// and redraws.
        /// </summary>
        public bool IsEditable
        {
            get { return isEditable; }
            set
            {
                if(value != isEditable)
                {
                    isEditable = value;
                    RaisePropertyChanged("IsEditable");
                    InvalidateVisual();
                    // Capture is only touched on a real change, so repeated assignments of the
                    // same value do nothing.
                    if(value)
                        textEditor.CaptureMouse();
                    else
                        textEditor.ReleaseMouseCapture();
                }
            }
        }

        /// <summary>
        /// Anchor of the current mouse selection in the editor, kept between the press, move and
        /// release handlers.
        /// </summary>
        private int InitialCaretIndex { get; set; }

        #endregion Internal Properties

        #region Internal override functions

        /// <summary>
        /// Nothing happens until the element has an adorner layer; the first layout pass that has
        /// one adds or removes the dynamic-text adorner and ends initialisation.
        /// </summary>
        protected override void ElementLayoutUpdated(object sender, EventArgs e)
        {
            if (AdornerLayer.GetAdornerLayer(this) != null)
            {
                CheckForDynamicText();
                // Clearing this enables CheckTextFits and lets Parameter_PropertyChanged reset
                // format options from now on.
                IsInitialising = false;
                base.ElementLayoutUpdated(sender, e);
            }
        }

        /// <summary>
        /// The handler unsubscribes itself first, so it runs once per subscription. Only static
        /// labels enter edit mode: the editor gets focus and all its text is selected; the click is
        /// marked handled in every case.
        /// </summary>
        protected override void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MouseLeftButtonUp -= OnMouseLeftButtonUp;
            if (Parameter.ParameterSource == ParameterSourceType.None)
            {
                IsEditable = true;
                textEditor.Focus();
                textEditor.Select(0, textEditor.Text.Length);
            }
            e.Handled = true;
        }

        /// <summary>
        /// MakeTextFit runs before drawing so an out-of-bounds element starts adjusting itself. The
        /// chosen render path returns the measured size, which becomes the element's Width and
        /// Height.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            MakeTextFit(this);

            double width, height;
            if (Parameter.ParameterSource == ParameterSourceType.None)
                RenderStaticLabel(drawingContext, this, out width, out height);
            else
                RenderDynamicText(drawingContext, this, out width, out height);
            Width = width;
            Height = height;

            // The dynamic-text adorner is redrawn after every render so it tracks the new size.
            if (DynamicText != null)
                DynamicText.InvalidateVisual();
        }

        /// <summary>
        /// Uses the same static or dynamic path as OnRender, drawing at the given location without
        /// changing the element's size.
        /// </summary>
        internal protected override void GetThumbnailImage(DrawingContext ctx, bool addDynamicLayer, out double width, out double height, Point location = default(Point))
        {
            if (Parameter.ParameterSource == ParameterSourceType.None)
                RenderStaticLabel(ctx, this, out width, out height, location);
            else
                RenderDynamicText(ctx, this, out width, out height, location);
        }

        /// <summary>
        /// Counter and prefix are shared by all text elements; the elements list is forwarded to
        /// the shared helper.
        /// </summary>
        internal protected override string GetUniqueSaveName(List<Element> elements = null)
        {
            return GetUniqueSaveName("Text_", ref Count, elements);
        }

        #endregion Internal override functions

        #region Internal functions

        /// <summary>
        /// Resets change tracking on the element and on both of its options objects together.
        /// </summary>
        internal override void ClearHasChanged()
        {
            base.ClearHasChanged();
            TypeFaceOptions.ClearHasChanged();
            FormatOptions.ClearHasChanged();
        }

        /// <summary>
        /// Measures the text at a trial font size and tests it against the scene canvas size at the
        /// given position. The result starts as Fits and gains TooWide and/or TooTall flags, so
        /// callers compare with Fits or test each flag. For example, xPos 600 with width 100 on an
        /// 650-wide canvas gives TooWide.
        /// </summary>
        internal static TextStatus DoesTextFit(TextElement textElement, int sizeOfFont, double xPos, double yPos)
        {
            TextStatus result = TextStatus.Fits;

            double width, height;
            // A non-empty static label is measured as one formatted string; dynamic sources and
            // empty labels use the per-character dynamic measurement that matches
            // RenderDynamicText.
            if (textElement.Parameter.ParameterSource == ParameterSourceType.None && !IsEmptyLabel(textElement))
                GetFormattedText(textElement, out width, out height, false, sizeOfFont);
            else
            {
                GetDynamicTextSize(textElement, sizeOfFont, out _, out Size size, out _, out _, out _);
                width = size.Width;
                height = size.Height;
            }

            // The canvas is read from application resources, so this needs the "SceneCanvas"
            // resource to be present.
            SceneCanvas sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
            if (xPos + width > sceneCanvas.CanvasSize.Width)
            {
                result |= TextStatus.TooWide;
            }
            if (yPos + height > sceneCanvas.CanvasSize.Height)
            {
                result |= TextStatus.TooTall;
            }

            return result;
        }

        /// <summary>
        /// Measures the element's display text from GetTextToDisplay, so a dynamic source is
        /// measured by its zero template and an invalid source by "----".
        /// </summary>
        internal static FormattedText GetFormattedText(TextElement element, out double width, out double height, bool makeTransparent = false, int? sizeOfFont = null)
        {
            return GetFormattedText(GetTextToDisplay(element), element.TypeFaceOptions, out width, out height, makeTransparent, sizeOfFont);
        }

        internal static FormattedText GetFormattedText(string text, TypeFaceOptions typeFaceOptions, out double width, out double height, bool makeTransparent = false, int? sizeOfFont = null)
        {
            return Settings.Helper.GetFormattedText(text, typeFaceOptions, out width, out height, makeTransparent, sizeOfFont);
        }

        /// <summary>
        /// Sets up a static label on the UI thread: font first, then the default properties, then
        /// the source is forced to None before the text is assigned.
        /// </summary>
        internal void Initialise(Point location, string backgroundImage, XAttribute group, string text, string font, string dataSource = "")
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Settings.Helper.SetFont(font, TypeFaceOptions);
                LoadDefaultProperties(location, backgroundImage, true, string.Empty, group, null);
                Parameter.ParameterSource = ParameterSourceType.None;
                Text = text;
            });
        }

        /// <summary>
        /// Loads a saved element on the UI thread. IsInitialising is kept set through loading so
        /// setting the text and source does not trigger fit checks or format resets; it is cleared
        /// later by ElementLayoutUpdated.
        /// </summary>
        internal void Initialise(Point location, string backgroundImage, XAttribute group, string text, string font, string dataSource, string formatString, string formatFunction, TextAlignmentType align, AlternateDisplay alternateDisplay, int flags, List<VciBin> vciBins, string actualDataSource, string obdPid = null)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsInitialising = (Parameter.ParameterSource != ParameterSourceType.None);
                Settings.Helper.SetFont(font, TypeFaceOptions);
                LoadDefaultProperties(location, backgroundImage, true, dataSource, group, vciBins, null, obdPid);
                // Forced on after the defaults load whatever the source was, so the steps below
                // run as initialisation.
                IsInitialising = true;
                if (string.IsNullOrWhiteSpace(dataSource))
                    Parameter.ParameterSource = ParameterSourceType.None;
                Text = text;
                // For performance-test sources a "time_s" format function is cleared before the
                // format options are applied.
                if ((Parameter.ParameterSource == ParameterSourceType.PerformanceTest) && string.Equals(formatFunction, "time_s"))
                    formatFunction = string.Empty;
                FormatOptions.SetFormatOptions(formatString, formatFunction, align, flags);
                // The loaded alternate display is copied only when both the loaded one and this
                // element's own display exist.
                bool useLapTimeProperties = (alternateDisplay != null) && (this.alternateDisplay != null);
                // A saved source name that parses as a lap-timing source turns on
                // UseSplitAsSecondStartLine in the shared lap-timing settings, refreshing the
                // available sources when it was off, and sets that parameter directly; the loaded
                // alternate display is then not applied.
                if (!string.IsNullOrWhiteSpace(actualDataSource) && Enum.TryParse(actualDataSource, out LapTimingParameterSourceType result))
                {
                    useLapTimeProperties = false;
                    LapTimingProperties lapTimingProperties = (LapTimingProperties)Application.Current.Resources["LapTimingProperties"];

                    if (!lapTimingProperties.UseSplitAsSecondStartLine)
                    {
                        lapTimingProperties.UseSplitAsSecondStartLine = true;
                        GetAvailableParameterSources();
                    }

                    Parameter.Parameter = result;
                }
                if (useLapTimeProperties)
                {
                    this.alternateDisplay.Initialise(alternateDisplay);
                }
                else if (this.alternateDisplay != null && Parameter.ParameterSource == ParameterSourceType.LapTiming)
                {
                    // A lap-timing element whose loaded data gave no usable alternate display
                    // keeps its own display but disabled.
                    this.alternateDisplay.IsEnabled = false;
                }

                // Layout updates now reach ElementLayoutUpdated, which ends initialisation once an
                // adorner layer exists.
                LayoutUpdated += ElementLayoutUpdated;
                InvalidateVisual();
            });
        }

        /// <summary>
        /// Clones another text element at a new location: text and font through the static-label
        /// overload, then parameter settings and format options.
        /// </summary>
        internal void Initialise(Point newLocation, TextElement textElement, bool isCopyOrPaste = false)
        {
            Initialise(newLocation, "", null, textElement.Text, GetFontName(textElement.TypeFaceOptions), "");

            Application.Current.Dispatcher.Invoke(() =>
            {
                LoadParameterProperties("", null, textElement.Parameter);
                // Outside copy and paste the clone keeps the parameter details but shows as a
                // static label with no source.
                if (!isCopyOrPaste)
                    Parameter.ParameterSource = ParameterSourceType.None;
                CopyTextFormatOptions(textElement.FormatOptions);
            });
        }

        /// <summary>
        /// Gathers everything the dynamic renderer needs: the template text, fixed space and sign
        /// widths from the font, whether any CAN signal logs raw CAN, and the total size Font
        /// computes from these.
        /// </summary>
        internal static void GetDynamicTextSize(TextElement textElement, int sizeOfFont, out string textToDisplay, out Size size, out uint signWidth, out uint spaceWidth, out bool loggingRawCan)
        {
            signWidth = 0;
            spaceWidth = 0;
            loggingRawCan = false;
            textToDisplay = GetTextToDisplay(textElement);
            Settings.CanSettings canSettings = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).CanSettings;
            // Loop exits on the first signal that logs raw CAN; the flag stays false when there
            // are none.
            foreach (Settings.CanSignal signal in canSettings.Signals.Where(s => s.LogRawCan))
            {
                loggingRawCan = true;
                break;
            }
            Font.GetFixedCharacterWidths(textElement.TypeFaceOptions, sizeOfFont, canSettings, out spaceWidth, out signWidth);

            size = Font.GetDynamicTextSize(textElement.TypeFaceOptions, sizeOfFont, textToDisplay, loggingRawCan, spaceWidth, signWidth);
        }

        /// <summary>
        /// Draws the template one character at a time so each glyph sits at a fixed advance from
        /// Font.GetDynamicCharacterOffset, not at its natural width. Only Left and Right alignment
        /// draw anything in this switch; width and height come from GetDynamicTextSize either way.
        /// </summary>
        internal static void RenderDynamicText(DrawingContext drawingContext, TextElement textElement, out double width, out double height, Point? location = default)
        {
            GetDynamicTextSize(textElement, textElement.TypeFaceOptions.Size, out string textToDisplay, out Size size, out uint signWidth, out uint spaceWidth, out bool loggingRawCan);
            // When the source is invalid the text is "----" and every character is drawn in red.
            bool isDataSourceInvalid = IsDataSourceInvalid(textElement);

            width = size.Width;
            height = size.Height;

            // Thumbnails pass a location; OnRender passes none and draws from the origin.
            if (location == null)
                location = new Point(0, 0);
            FormattedText character;
            double characterWidth, characterHeight;
            uint strippedSpaceWidth = 0;
            switch (textElement.FormatOptions.TextAlignment)
            {
                case TextAlignmentType.Left:
                    {
                        // Left alignment walks forward: draw at the current position, then advance
                        // by the character's offset.
                        for (int i = 0; i < textToDisplay.Length; i++)
                        {
                            character = Settings.Helper.GetFormattedText(textToDisplay[i].ToString(), textElement.TypeFaceOptions, out characterWidth, out characterHeight);
                            if (isDataSourceInvalid)
                                character.SetForegroundBrush(Brushes.Red);

                            //Make sure that we don"t draw a character for the zero space at the front of every number
                            if (textToDisplay[i] != ' ')
                            {
                                // A negative leading overhang would draw part of the glyph left of
                                // its slot, so the glyph is shifted right by that amount.
                                drawingContext.DrawText(character, new Point(location.Value.X + (character.OverhangLeading < 0 ? -character.OverhangLeading : 0), location.Value.Y));
                            }

                            strippedSpaceWidth = (0);
                            // The offset is reset before each call because it is passed by ref and
                            // filled in for this character only.
                            Font.GetDynamicCharacterOffset(textToDisplay[i], Font.GetDynamicCharacterWidth(textToDisplay[i], textElement.TypeFaceOptions, textElement.TypeFaceOptions.Size), textElement.TypeFaceOptions.IsMonospaced, loggingRawCan, spaceWidth, signWidth, ref strippedSpaceWidth);

                            // Spaces are not drawn but still advance the position, so they keep
                            // their reserved width.
                            location = new Point(location.Value.X + strippedSpaceWidth, location.Value.Y);
                        }
                    }
                    break;
                case TextAlignmentType.Right:
                    {
                        // Right alignment starts at the right edge, measured width past the
                        // location, and walks backwards.
                        location = new Point(location.Value.X + width, location.Value.Y);

                        for (int i = textToDisplay.Length - 1; i >= 0; i--)
                        {
                            character = Settings.Helper.GetFormattedText(textToDisplay[i].ToString(), textElement.TypeFaceOptions, out characterWidth, out characterHeight);
                            if (isDataSourceInvalid)
                                character.SetForegroundBrush(Brushes.Red);

                            strippedSpaceWidth = (0);
                            Font.GetDynamicCharacterOffset(textToDisplay[i], Font.GetDynamicCharacterWidth(textToDisplay[i], textElement.TypeFaceOptions, textElement.TypeFaceOptions.Size), textElement.TypeFaceOptions.IsMonospaced, loggingRawCan, spaceWidth, signWidth, ref strippedSpaceWidth);

                            // Here the position moves left before drawing, so each glyph occupies
                            // the slot to the left of the previous one.
                            location = new Point(location.Value.X - strippedSpaceWidth, location.Value.Y);

                            //Make sure that we don"t draw a character for the zero space at the front of every number
                            if (textToDisplay[i] != ' ')
                            {
                                drawingContext.DrawText(character, new Point(location.Value.X + (character.OverhangLeading < 0 ? -character.OverhangLeading : 0), location.Value.Y));
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Blank static labels are handed to the dynamic renderer, which draws "----" in red, so an
        /// empty label stays visible and selectable.
        /// </summary>
        internal static void RenderStaticLabel(DrawingContext drawingContext, TextElement textElement, out double width, out double height, Point? location = default)
        {
            if(IsEmptyLabel(textElement))
            {
                RenderDynamicText(drawingContext, textElement, out width, out height, location);
                return;
            }

            // IsEditable is passed as the makeTransparent flag, so the drawn label changes while
            // the inline editor is open.
            FormattedText formattedText = GetFormattedText(textElement, out width, out height, textElement.IsEditable);
            if (IsDataSourceInvalid(textElement))
                formattedText.SetForegroundBrush(Brushes.Red);
            drawingContext.DrawText(formattedText, location ?? new Point(0, 0));
        }

        #endregion Internal functions

        #region Private functions

        /// <summary>
        /// Any change inside the alternate display marks this element as changed.
        /// </summary>
        private void AlternateDisplay_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseOnHasChanged("AlternateDisplay");
        }

        /// <summary>
        /// Copies eight format settings one by one from another element's options into this
        /// element's own options object.
        /// </summary>
        private void CopyTextFormatOptions(TextFormatOptions options)
        {
            FormatOptions.AlwaysSigned = options.AlwaysSigned;
            FormatOptions.DateFormat = options.DateFormat;
            FormatOptions.DecimalPlaces = options.DecimalPlaces;
            FormatOptions.IntegerPlaces = options.IntegerPlaces;
            FormatOptions.LatLongFormat = options.LatLongFormat;
            FormatOptions.PadCharacter = options.PadCharacter;
            FormatOptions.TextAlignment = options.TextAlignment;
            FormatOptions.TimeFormat = options.TimeFormat;
        }

        /// <summary>
        /// Keeps the dynamic-text adorner in step with the source: added once when a data source is
        /// chosen, removed when the source returns to None. Without an adorner layer nothing
        /// changes.
        /// </summary>
        private void CheckForDynamicText()
        {
            AdornerLayer myAdornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (myAdornerLayer != null)
            {
                if (Parameter.ParameterSource != ParameterSourceType.None)
                {
                    if (DynamicText == null)
                    {
                        DynamicText = new DynamicTextAdorner(this);
                        myAdornerLayer.Add(DynamicText);
                    }
                }
                else if (DynamicText != null)
                {
                    myAdornerLayer.Remove(DynamicText);
                    DynamicText = null;
                }
            }
        }

        /// <summary>
        /// Removes any existing adorner first, so a data-source element always ends with a freshly
        /// created one.
        /// </summary>
        internal override void AddDynamicLayerAdorner()
        {
            if (DynamicText != null)
                RemoveDynamicLayerAdorner();
            CheckForDynamicText();
        }

        /// <summary>
        /// Does nothing when there is no adorner layer or no adorner.
        /// </summary>
        internal override void RemoveDynamicLayerAdorner()
        {
            AdornerLayer myAdornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (myAdornerLayer != null && DynamicText != null)
            {
                myAdornerLayer.Remove(DynamicText);
                DynamicText = null;
            }
        }

        /// <summary>
        /// Skipped during initialisation. When the text fits at the current size and position it is
        /// only redrawn; otherwise MakeTextFit is run through the dispatcher at ApplicationIdle
        /// priority.
        /// </summary>
        private void CheckTextFits()
        {
            if (IsInitialising)
                return;

            if (DoesTextFit(this, TypeFaceOptions.Size, Location.X, Location.Y) == TextStatus.Fits)
                InvalidateVisual();
            else
                Application.Current.Dispatcher.Invoke(() => MakeTextFit(this), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Searches for a position and size that fit the canvas, one step at a time: while too
        /// wide, move left one unit until x is 0, then shrink the font; height is handled the same
        /// way afterwards. For example, a 40-wide overflow at x 10 moves to x 0 and then shrinks
        /// the font until the width fits. Neither loop takes the font below 1.
        /// </summary>
        private static void MakeTextFit(TextElement textElement)
        {
            int newSize = textElement.TypeFaceOptions.Size;
            int xPos = (int)textElement.Location.X;
            int yPos = (int)textElement.Location.Y;

            // Positions are truncated to whole units here and are written back as whole units if a
            // change is applied.
            TextStatus result = DoesTextFit(textElement, newSize, xPos, yPos);
            if (result == TextStatus.Fits)
                return;
            while (((result & TextStatus.TooWide) == TextStatus.TooWide) && newSize > 1)
            {
                if (xPos > 0)
                    xPos--;
                else
                    newSize--;
                result = DoesTextFit(textElement, newSize, xPos, yPos);
            }

            while (((result & TextStatus.TooTall) == TextStatus.TooTall) && newSize > 1)
            {
                if (yPos > 0)
                    yPos--;
                else
                    newSize--;
                result = DoesTextFit(textElement, newSize, xPos, yPos);
            }
            // Applied on a worker task that dispatches back to the UI thread, so the change lands
            // after the current render pass.
            Task.Run(() => SetNewFontSizeToMakeTextFit(textElement, newSize, xPos, yPos));
        }

        /// <summary>
        /// Appends the culture's decimal separator and one '0' per decimal place; with 0 places
        /// nothing is added, not even the separator.
        /// </summary>
        private static void GetDecimalTextToDisplay(StringBuilder s, TextFormatOptions formatOptions)
        {
            if (formatOptions.DecimalPlaces > 0)
            {
                s.Append(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                for (int i = formatOptions.DecimalPlaces; i > 0; i--)
                {
                    s.Append('0');
                }
            }
        }

        /// <summary>
        /// Sign, integer digits, then decimals. For example, AlwaysSigned with 3 zero-padded
        /// integer places and 2 decimals in a culture using "." gives "+000.00". The sign is only
        /// added when the caller asks for it.
        /// </summary>
        private static string GetDefaultTextToDisplay(TextFormatOptions formatOptions, bool checkAlwaysSigned)
        {
            StringBuilder s = new StringBuilder();
            if (checkAlwaysSigned && formatOptions.AlwaysSigned)
                s.Append('+');
            GetIntegerTextToDisplay(s, formatOptions);
            GetDecimalTextToDisplay(s, formatOptions);
            return s.ToString();
        }

        /// <summary>
        /// Integer digits only. The sign is put in front of the whole string, so with space padding
        /// and 3 places the result is "+  0", whereas GetDefaultTextToDisplay would give "  +0".
        /// </summary>
        private static string GetGeoFencingTextToDisplay(string geoFencingParam, TextFormatOptions formatOptions)
        {
            StringBuilder s = new StringBuilder();
            GetIntegerTextToDisplay(s, formatOptions);
            if (formatOptions.AlwaysSigned)
                return $"+{s}";
            return s.ToString();
        }

        /// <summary>
        /// Picks a template by GPS quantity. Latitude and longitude use a pattern for the chosen
        /// lat/long format with the culture's decimal separator; times follow the time format; day
        /// and month get two digits and year four.
        /// </summary>
        private static string GetGpsTextToDisplay(GpsParameterSourceType gpsParam, TextFormatOptions formatOptions)
        {
            string result = "";
            switch (gpsParam)
            {
                case GpsParameterSourceType.Latitude:
                case GpsParameterSourceType.Longitude:
                    // Hemisphere formats drop the leading sign and append the North resource for
                    // latitude or the West resource for longitude.
                    switch (formatOptions.LatLongFormat)
                    {
                        case LatLongFormatType.Deg:
                            result = $"+0000{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}0000000°";
                            break;
                        case LatLongFormatType.DegMin:
                            result = $"+000°00{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}00000'";
                            break;
                        case LatLongFormatType.DegMinSec:
                            result = $"+000°00'00{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}0000\"";
                            break;
                        case LatLongFormatType.Min:
                            result = $"+00000{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}00000'";
                            break;
                        case LatLongFormatType.MinSec:
                            result = $"+0000'00{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}0000\"";
                            break;
                        case LatLongFormatType.DegHem:
                            result = $"0000{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}0000000° {(gpsParam == GpsParameterSourceType.Latitude ? Properties.Resources.North : Properties.Resources.West)}";
                            break;
                        case LatLongFormatType.DegMinHem:
                            result = $"000°00{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}00000' {(gpsParam == GpsParameterSourceType.Latitude ? Properties.Resources.North : Properties.Resources.West)}";
                            break;
                        case LatLongFormatType.DegMinSecHem:
                            result = $"000°00'00{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}0000\" {(gpsParam == GpsParameterSourceType.Latitude ? Properties.Resources.North : Properties.Resources.West)}";
                            break;
                        case LatLongFormatType.MinSecHem:
                            result = $"0000'00{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}0000\" {(gpsParam == GpsParameterSourceType.Latitude ? Properties.Resources.North : Properties.Resources.West)}";
                            break;
                        case LatLongFormatType.MinHem:
                            result = $"00000{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}00000' {(gpsParam == GpsParameterSourceType.Latitude ? Properties.Resources.North : Properties.Resources.West)}";
                            break;
                    }

                    break;
                case GpsParameterSourceType.UtcTime:
                case GpsParameterSourceType.LocalTime:
                    result = GetTimeTextToDisplay(formatOptions.TimeFormat);
                    break;
                case GpsParameterSourceType.DayOfMonth:
                case GpsParameterSourceType.Month:
                    result = "00";
                    break;
                case GpsParameterSourceType.Year:
                    result = "0000";
                    break;
                default:
                    // Other quantities build a numeric template from enum ranges, so the order of
                    // GpsParameterSourceType matters: values from Heading to VerticalSpeed may get
                    // a sign, and values from Height to VerticalSpeed also get decimal places.
                    StringBuilder s = new StringBuilder();
                    if (gpsParam >= GpsParameterSourceType.Heading &&
                         gpsParam <= GpsParameterSourceType.VerticalSpeed)
                    {
                        if (formatOptions.AlwaysSigned)
                            s.Append('+');
                    }
                    GetIntegerTextToDisplay(s, formatOptions);
                    if (gpsParam >= GpsParameterSourceType.Height && gpsParam <= GpsParameterSourceType.VerticalSpeed)
                    {
                        GetDecimalTextToDisplay(s, formatOptions);
                    }
                    result = s.ToString();
                    break;
            }
            return result;
        }

        /// <summary>
        /// Pads to IntegerPlaces: zero padding appends n-1 zeros; space padding inserts n-1 spaces
        /// at the start of the builder, in front of any sign already there; a final '0' is always
        /// appended. Three places with zeros gives "000", with spaces "  0". With IntegerPlaces of
        /// 1 or less only "0" is written.
        /// </summary>
        private static void GetIntegerTextToDisplay(StringBuilder s, TextFormatOptions formatOptions)
        {
            if (formatOptions.IntegerPlaces > 1)
            {
                if (formatOptions.PadCharacter == PadCharacterType.Zero)
                {
                    for (int i = formatOptions.IntegerPlaces; i > 1; i--)
                    {
                        s.Append('0');
                    }
                }
                else
                {
                    for (int i = formatOptions.IntegerPlaces; i > 1; i--)
                    {
                        s.Insert(0, ' ');
                    }
                }
                s.Append('0');
            }
            else
                s.Append('0');
        }

        /// <summary>
        /// Counters get integer digits only, times follow the time format, and split speeds use the
        /// unsigned default with decimals. Lap-timing values not listed give an empty string.
        /// </summary>
        private static string GetLapTimingTextToDisplay(LapTimingParameterSourceType lapTimingParam, TextFormatOptions formatOptions)
        {
            string result = "";
            switch (lapTimingParam)
            {
                case LapTimingParameterSourceType.CurrentLap:
                case LapTimingParameterSourceType.CompletedLaps:
                case LapTimingParameterSourceType.BestLap:
                case LapTimingParameterSourceType.CurrentLapDistance:
                case LapTimingParameterSourceType.CurrentSplitDistance:
                case LapTimingParameterSourceType.CurrentSplit:
                    StringBuilder s = new StringBuilder();
                    GetIntegerTextToDisplay(s, formatOptions);
                    result = s.ToString();
                    break;
                case LapTimingParameterSourceType.CurrentLapTime:
                case LapTimingParameterSourceType.BestLapTime:
                case LapTimingParameterSourceType.BestLapTimeMediaReset:
                case LapTimingParameterSourceType.CurrentSplitTime:
                case LapTimingParameterSourceType.LastLapTime:
                case LapTimingParameterSourceType.CurrentSplitLastSplitTime:
                case LapTimingParameterSourceType.CurrentSplitBestSplitTime:
                case LapTimingParameterSourceType.LastSplitLastSplitTime:
                case LapTimingParameterSourceType.LastSplitBestSplitTime:
                case LapTimingParameterSourceType.BravarexCurrentLapFromStartFinishLine:
                case LapTimingParameterSourceType.BravarexCurrentLapFromSplitLine:
                    result = GetTimeTextToDisplay(formatOptions.TimeFormat);
                    break;
                case LapTimingParameterSourceType.LastSplitMinimumSpeed:
                case LapTimingParameterSourceType.LastSplitMaximumSpeed:
                case LapTimingParameterSourceType.LastSplitAverageSpeed:
                    result = GetDefaultTextToDisplay(formatOptions, false);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Track and scene names are padded with spaces to 63 characters, on the right for
        /// left alignment and on the left otherwise, to reserve room for the longest name. Names
        /// already 63 or longer are not padded.
        /// </summary>
        private static string GetStaticInformationTextToDisplay(StaticInformationParameterSourceType staticInfoParameter, TextFormatOptions formatOptions)
        {
            String result = "";
            switch(staticInfoParameter)
            {
                case StaticInformationParameterSourceType.UnitSerialNumber:
                    result = "0000000";
                    break;
                case StaticInformationParameterSourceType.SubType:
                case StaticInformationParameterSourceType.UnitType:
                    result = "00";
                    break;
                case StaticInformationParameterSourceType.TrackmapDatabaseVersion:
                    result = "00.00.00000";
                    break;
                case StaticInformationParameterSourceType.FpgaFirmware:
                case StaticInformationParameterSourceType.FpgaHardware:
                case StaticInformationParameterSourceType.GnssFirmware:
                case StaticInformationParameterSourceType.GnssHardware:
                    result = "00.00.00";
                    break;
                case StaticInformationParameterSourceType.FirmwareVersion:
                    result = "00.00.0000.0000";
                    break;
                case StaticInformationParameterSourceType.FirmwareDateTime:
                case StaticInformationParameterSourceType.TrackmapDatabaseDateTime:
                    result = "00/00/0000 00:00:00";
                    break;
                case StaticInformationParameterSourceType.GpsToUtcOffset:
                    result = "+000";
                    break;
                case StaticInformationParameterSourceType.MainPcb:
                    result = "PCB0000-0X-0 0.0x";
                    break;
                case StaticInformationParameterSourceType.CurrentTrackName:
                case StaticInformationParameterSourceType.CurrentSceneName:
                    result = staticInfoParameter.LocalisedString();
                    StringBuilder s = new StringBuilder();
                    for (int i = result.Length; i < MaximumStaticInformationTextLength; i++)
                    {
                        s.Append(" ");
                    }
                    result = formatOptions.TextAlignment == TextAlignmentType.Left ? result + s.ToString() : s.ToString() + result;
                    break;
                // Any other static-information value shows its own localised name.
                default:
                    result = staticInfoParameter.LocalisedString();
                    break;
            }

            return result;
        }

        /// <summary>
        /// Flags always show a single digit. FreeSpacePercent adds decimal places, but the byte
        /// counts do not.
        /// </summary>
        private static string GetSystemInformationTextToDisplay(SystemInformationParameterSourceType systemInfoParameter, TextFormatOptions formatOptions)
        {
            string result = "";
            StringBuilder s = new StringBuilder();
            switch (systemInfoParameter)
            {
                case SystemInformationParameterSourceType.LoggingActiveFlag:
                case SystemInformationParameterSourceType.MediaAvailableFlag:
                    result = "0"; // We know the value so set this and break out
                    break;
                case SystemInformationParameterSourceType.FreeSpacePercent:
                case SystemInformationParameterSourceType.CapacityBytes:
                case SystemInformationParameterSourceType.FreeSpaceBytes:
                    GetIntegerTextToDisplay(s, formatOptions);

                    //NOTE: System Information parameter source has 1 decimal place as standard, the byte counts don"t have decimal places.
                    if (systemInfoParameter == SystemInformationParameterSourceType.FreeSpacePercent)
                    {
                        GetDecimalTextToDisplay(s, formatOptions);
                    }

                    result = s.ToString();
                    break;
                // File-name sources show a name built by GetFileName with the given suffix.
                case SystemInformationParameterSourceType.CanFileName:
                    result = GetFileName(".can");
                    break;
                case SystemInformationParameterSourceType.VideoFileName:
                    result = GetFileName("_0001.mp4");
                    break;
                case SystemInformationParameterSourceType.VboFileName:
                    result = GetFileName(".vbo");
                    break;
            }
            return result;
        }

        /// <summary>
        /// Builds a file name with the same layout as the logging settings: base name and
        /// separator, optional driver-info and serial-number groups, optional date and/or time
        /// groups in the configured order and length, then "0001" and the extension. All the digit
        /// groups are fixed text, so only the length and layout follow the settings.
        /// </summary>
        private static string GetFileName(string extension)
        {
            ILoggingSettings loggingSettings = ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Logging;
            StringBuilder result = new StringBuilder($"{loggingSettings.BaseFileName}{loggingSettings.FormatSeparator}");
            if (loggingSettings.IncludeDriverInfoFromCan)
                result.Append($"_00000000{loggingSettings.FormatSeparator}");
            if (loggingSettings.IncludeSerialNumber)
                result.Append($"1234567{loggingSettings.FormatSeparator}");
            if (loggingSettings.IncludeTimeStamp)
            {
                // The date part is written unless the timestamp format is Time only, and the time
                // part below unless it is Date only, so other formats write both.
                if (loggingSettings.TimeStampFormat != TimeStampFormat.Time)
                {
                    switch (loggingSettings.CurrentDateFormat)
                    {
                        case TimeStampDateFormat.MonthDay:
                            result.Append($"18{loggingSettings.FormatSeparator}05{loggingSettings.FormatSeparator}");
                            break;
                        case TimeStampDateFormat.ShortYearMonthDay:
                            result.Append($"74{loggingSettings.FormatSeparator}05{loggingSettings.FormatSeparator}18{loggingSettings.FormatSeparator}");
                            break;
                        case TimeStampDateFormat.YearMonthDay:
                            result.Append($"1974{loggingSettings.FormatSeparator}05{loggingSettings.FormatSeparator}18{loggingSettings.FormatSeparator}");
                            break;
                    }
                }
                if (loggingSettings.TimeStampFormat != TimeStampFormat.Date)
                {
                    switch (loggingSettings.CurrentTimeFormat)
                    {
                        case TimeStampTimeFormat.HourMinuteSecond:
                            result.Append($"115959{loggingSettings.FormatSeparator}");
                            break;
                        case TimeStampTimeFormat.HourMinute:
                            result.Append($"1159{loggingSettings.FormatSeparator}");
                            break;
                    }
                }
            }
            // The counter and extension always end the name.
            result.Append($"0001{extension}");
            return result.ToString();
        }

        /// <summary>
        /// Returns the text that both measuring and drawing use. Static labels return their own
        /// text; dynamic sources return a template of zeros, signs and separators sized by the
        /// format options. Sources with no parameter set return "----" through IsDataSourceInvalid.
        /// </summary>
        private static string GetTextToDisplay(TextElement element)
        {
            if (IsDataSourceInvalid(element))
                return InvalidDataSourceText;

            string result = "";
            switch (element.Parameter.ParameterSource)
            {
                case ParameterSourceType.None:
                    result = element.Text;
                    break;
                case ParameterSourceType.Gnss:
                    if (element.Parameter.Parameter != null)
                        result = GetGpsTextToDisplay((GpsParameterSourceType)element.Parameter.Parameter, element.FormatOptions);
                    break;
                // These sources share the generic numeric template and honour AlwaysSigned.
                case ParameterSourceType.HdLite:
                case ParameterSourceType.Can:
                case ParameterSourceType.CanBus2:
                case ParameterSourceType.MathsChannel:
                case ParameterSourceType.StaticTarget:
                case ParameterSourceType.Obd:
                    result = GetDefaultTextToDisplay(element.FormatOptions, true);
                    break;
                case ParameterSourceType.SystemInformation:
                    if (element.Parameter.Parameter != null)
                        result = GetSystemInformationTextToDisplay((SystemInformationParameterSourceType)element.Parameter.Parameter, element.FormatOptions);
                    break;
                case ParameterSourceType.LapTiming:
                    if (element.Parameter.Parameter != null)
                        result = GetLapTimingTextToDisplay((LapTimingParameterSourceType)element.Parameter.Parameter, element.FormatOptions);
                    break;
                case ParameterSourceType.GeoFencing:
                    if (element.Parameter.Parameter != null)
                        result = GetGeoFencingTextToDisplay((string)element.Parameter.Parameter, element.FormatOptions);
                    break;
                // Performance-test values are signed only when the test displays the time taken.
                case ParameterSourceType.PerformanceTest:
                    if (element.Parameter.Parameter != null)
                        result = GetDefaultTextToDisplay(element.FormatOptions, element.Parameter.PerformanceTestDisplay == PerformanceTestDisplayType.TimeTaken);
                    break;
                // Heart-rate values show integer digits only, whatever the decimal setting.
                case ParameterSourceType.HeartRateMonitor:
                    if (element.Parameter.Parameter != null)
                    {
                        StringBuilder s = new StringBuilder();
                        GetIntegerTextToDisplay(s, element.FormatOptions);
                        result = s.ToString();
                    }
                    break;
                case ParameterSourceType.StaticInformation:
                   
                    if (element.Parameter.Parameter != null)
                    {
                        result = GetStaticInformationTextToDisplay((StaticInformationParameterSourceType)element.Parameter.Parameter, element.FormatOptions);
                    }

                    break;
                // OLED values borrow other templates: lap distance uses the GPS Height formatting
                // and delta-T the VerticalSpeed formatting.
                case ParameterSourceType.Oled:
                    if (element.Parameter.Parameter != null)
                    {
                        switch ((OledParameterSourceType)element.Parameter.Parameter)
                        {
                            case OledParameterSourceType.CurrentLapTime:
                            case OledParameterSourceType.ReferenceLapTime:
                                result = GetTimeTextToDisplay(element.FormatOptions.TimeFormat);
                                break;
                            case OledParameterSourceType.DeltaV:
                                result = GetDefaultTextToDisplay(element.FormatOptions, true);
                                break;
                            case OledParameterSourceType.LapDistance:
                                result = GetGpsTextToDisplay(GpsParameterSourceType.Height, element.FormatOptions);
                                break;
                            case OledParameterSourceType.DeltaT:
                                result = GetGpsTextToDisplay(GpsParameterSourceType.VerticalSpeed, element.FormatOptions);
                                break;
                            // An unlisted OLED value throws here, and the exception reaches
                            // whichever measure or render call asked for the text.
                            default:
                                throw new ArgumentException("TextElement -> GetTextToDisplay() - OLED parameter source not implemented");
                        }
                    }
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// True for a blank static label or for a data source with no parameter chosen; both are
        /// drawn as "----" in red.
        /// </summary>
        private static bool IsDataSourceInvalid(TextElement element)
        {
            return IsEmptyLabel(element) || IsInvalidDynamicTest(element);
        }


        private static bool IsInvalidDynamicTest(TextElement element) => element.Parameter.ParameterSource != ParameterSourceType.None &&
                                                        element.Parameter.Parameter == null;

        private static bool IsEmptyLabel(TextElement element)
        {
            return element.Parameter.ParameterSource == ParameterSourceType.None &&
                    string.IsNullOrWhiteSpace(element.Text);
        }

        /// <summary>
        /// Time templates with the culture's decimal separator, for example "00:00.00" for minutes
        /// and seconds in a culture using "."; an unlisted format gives an empty string.
        /// </summary>
        private static string GetTimeTextToDisplay(TimeFormatType timeFormat)
        {
            string result = "";
            switch (timeFormat)
            {
                case TimeFormatType.HoursMinutesSeconds:
                    result = $"00:00:00{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}00";
                    break;
                case TimeFormatType.HoursMinutes:
                    result = "00:00";
                    break;
                case TimeFormatType.MinutesSeconds:
                    result = $"00:00{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}00";
                    break;
                case TimeFormatType.Seconds:
                    result = $"00000{System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}00";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Converts a horizontal position into a caret index by summing character widths. A click
        /// past the midpoint of a character lands after it: with widths of 10 and x 25, the third
        /// character spans 20 to 30 and 25 reaches its midpoint, so the index is 3. Positions past
        /// the end give the text length.
        /// </summary>
        private int GetTextEditorCaretIndex(string text, TypeFaceOptions typeFace, double xPos)
        {
            double currentLength = 0;
            double characterWidth = 0;
            int index = 0;
            FormattedText formattedText = null;
            foreach (char c in text)
            {
                GetFormattedCharWidth(typeFace, (int)typeFace.Size, c, ref characterWidth, ref formattedText);
                // Stops at the first character whose right edge passes the click position.
                if (currentLength + characterWidth > xPos)
                {
                    if (currentLength + (characterWidth / 2) <= xPos)
                        index++;
                    break;
                }
                currentLength += characterWidth;
                index++;
            }
            return index;
        }

        /// <summary>
        /// Every parameter change ends in a fit check, which redraws or repositions the element.
        /// </summary>
        private void InvalidateVisualRequired(object sender, PropertyChangedEventArgs e)
        {
            CheckTextFits();
        }

        /// <summary>
        /// Forwards the option's property name as this element's change notice, then rechecks the
        /// fit since formats and typeface change the measured size.
        /// </summary>
        private void Options_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseOnHasChanged(e.PropertyName);
            CheckTextFits();
        }

        /// <summary>
        /// Lap-time sources get an AlternateDisplay, except the two second-start-line
        /// sources.
        /// Every other source drops it. The handler is detached before the display is released so
        /// it no longer raises change events for this element.
        /// </summary>
        internal void CheckIfAlternateDisplayRequired()
        {
            // The lap-timing settings resource is read here, and the local function below checks
            // the two second-start-line sources against the current parameter.
            LapTimingProperties lapTimingProperties = (LapTimingProperties)Application.Current.Resources["LapTimingProperties"];
            bool IsUsingSecondStartLine() => Parameter.ParameterSource == ParameterSourceType.LapTiming &&
                Parameter.Parameter != null &&
                ((LapTimingParameterSourceType)Parameter.Parameter == LapTimingParameterSourceType.BravarexCurrentLapFromStartFinishLine ||
                (LapTimingParameterSourceType)Parameter.Parameter == LapTimingParameterSourceType.BravarexCurrentLapFromSplitLine);

            // A new display is created for the current parameter each time this runs for a
            // lap-timing source.
            if (Parameter.ParameterSource == ParameterSourceType.LapTiming &&
                !IsUsingSecondStartLine())
            {
                AlternateDisplay = new AlternateDisplay(Parameter.Parameter);
                alternateDisplay.PropertyChanged += AlternateDisplay_PropertyChanged;
            }
            else if (alternateDisplay != null)
            {
                alternateDisplay.PropertyChanged -= AlternateDisplay_PropertyChanged;
                AlternateDisplay = null;
            }
        }

        /// <summary>
        /// Any change to the data source leaves edit mode. Format options are reset to defaults
        /// unless both the old and new sources are Can or CanBus2, so switching
        /// between those two keeps the user's format. Resets are also skipped while initialising,
        /// so loaded formats survive.
        /// </summary>
        private void Parameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Edit mode ends first so the inline editor is closed before the source or parameter
            // changes what is drawn.
            IsEditable = false;
            bool clearSettings = false;
            bool IsCanSource() => Parameter.ParameterSource == ParameterSourceType.Can || 
                                  Parameter.ParameterSource == ParameterSourceType.CanBus2;
            bool WasCanSource() => _oldParameterSource == ParameterSourceType.Can ||
                                   _oldParameterSource == ParameterSourceType.CanBus2;

            if (String.Equals(e.PropertyName, "ParameterSource"))
            {
                // For example, a switch from Can to CanBus2 keeps formats, while a switch from Can
                // to Gnss or from Gnss to Gnss resets them.
                clearSettings = !IsCanSource() || !WasCanSource();
                // Stored only on source changes, so a later Parameter change is judged against the
                // source in use now.
                _oldParameterSource = Parameter.ParameterSource;
                CheckForDynamicText();
                CheckIfAlternateDisplayRequired();
            }
            else if (String.Equals(e.PropertyName, "Parameter"))
            {
                // The parameter branch compares the current source with the stored one, which
                // normally match, so formats reset unless both are CAN sources.
                clearSettings = !IsCanSource() || !WasCanSource();
                if (alternateDisplay != null)
                {
                    // SetSupressIHasChanged reports whether this call turned suppression on, so
                    // only that call turns it off again and suppression set further out is kept.
                    bool supressIHasChanged = SetSupressIHasChanged(this);
                    alternateDisplay.GetAvailableSources(Parameter.Parameter);
                    if (supressIHasChanged)
                        ClearSupressIHasChanged(this);
                    CheckIfAlternateDisplayRequired();
                }
            }
            // Format resets wait until initialisation has ended, so formats loaded from a file are
            // kept.
            if (!IsInitialising && clearSettings)
                SetFormatOptions();
            InvalidateVisualRequired(sender, e);
        }

        /// <summary>
        /// Applies default formats for the chosen parameter. The defaults are 1 integer place, 2
        /// decimal places, unsigned, with overrides per source below. Unset parameters keep their
        /// current format. Change notifications are suppressed for the whole
        /// reset.
        /// </summary>
        private void SetFormatOptions()
        {
            // The same returned flag pattern as in Parameter_PropertyChanged keeps suppression set
            // by a caller intact.
            bool supressIHasChanged = SetSupressIHasChanged(this);
            
            // With no parameter chosen the current format is left as it is.
            if (Parameter.Parameter != null)
            {
                FormatOptions.IntegerPlaces = 1;
                FormatOptions.DecimalPlaces = 2;
                FormatOptions.AlwaysSigned = false;

                // Sources and values not listed below keep the shared defaults of 1 integer place,
                // 2 decimals and no sign.
                switch (Parameter.ParameterSource)
                {
                    case ParameterSourceType.Gnss:
                        switch ((GpsParameterSourceType)Parameter.Parameter)
                        {
                            case GpsParameterSourceType.UtcTime:
                            case GpsParameterSourceType.Latitude:
                            case GpsParameterSourceType.Longitude:
                                break;
                            case GpsParameterSourceType.Height:
                                FormatOptions.IntegerPlaces = 3;
                                FormatOptions.DecimalPlaces = 0;
                                break;
                            case GpsParameterSourceType.VerticalSpeed:
                                FormatOptions.AlwaysSigned = true;
                                FormatOptions.IntegerPlaces = 3;
                                FormatOptions.DecimalPlaces = 0;
                                break;
                            case GpsParameterSourceType.Heading:
                                FormatOptions.IntegerPlaces = 3;
                                FormatOptions.DecimalPlaces = 0;
                                break;
                            case GpsParameterSourceType.LongitudinalAcceleration:
                            case GpsParameterSourceType.LateralAcceleration:
                            case GpsParameterSourceType.ComboG:
                                FormatOptions.AlwaysSigned = true;
                                break;
                            case GpsParameterSourceType.Satellites:
                                FormatOptions.IntegerPlaces = 2;
                                FormatOptions.DecimalPlaces = 0;
                                break;
                        }
                        break;
                    case ParameterSourceType.PerformanceTest:
                        FormatOptions.IntegerPlaces = 2;
                        FormatOptions.DecimalPlaces = 2;
                        break;
                    case ParameterSourceType.LapTiming:
                        switch ((LapTimingParameterSourceType)Parameter.Parameter)
                        {
                            case LapTimingParameterSourceType.CurrentLap:
                            case LapTimingParameterSourceType.CompletedLaps:
                            case LapTimingParameterSourceType.BestLap:
                            case LapTimingParameterSourceType.CurrentLapDistance:
                            case LapTimingParameterSourceType.CurrentSplitDistance:
                                FormatOptions.IntegerPlaces = 3;
                                FormatOptions.DecimalPlaces = 0;
                                break;
                            case LapTimingParameterSourceType.LastSplitMinimumSpeed:
                            case LapTimingParameterSourceType.LastSplitMaximumSpeed:
                                FormatOptions.IntegerPlaces = 3;
                                FormatOptions.DecimalPlaces = 2;
                                break;
                        }
                        break;
                    case ParameterSourceType.SystemInformation:
                        switch ((SystemInformationParameterSourceType)Parameter.Parameter)
                        {
                            case SystemInformationParameterSourceType.CapacityBytes:
                            case SystemInformationParameterSourceType.FreeSpaceBytes:
                                FormatOptions.IntegerPlaces = 9;
                                FormatOptions.DecimalPlaces = 0;
                                break;
                            case SystemInformationParameterSourceType.FreeSpacePercent:
                                FormatOptions.IntegerPlaces = 3;
                                FormatOptions.DecimalPlaces = 0;
                                break;
                        }
                        break;
                    // Every static-target value is signed; bearing and range also change their
                    // digit counts.
                    case ParameterSourceType.StaticTarget:
                        FormatOptions.AlwaysSigned = true;
                        switch ((StaticTargetSourceType)Parameter.Parameter)
                        {
                            case StaticTargetSourceType.BearingToTarget:
                                FormatOptions.IntegerPlaces = 3;
                                FormatOptions.DecimalPlaces = 1;
                                break;
                            case StaticTargetSourceType.RangeToTarget:
                                FormatOptions.IntegerPlaces = 4;
                                FormatOptions.DecimalPlaces = 3;
                                break;
                        }
                        break;
                    // Heart-rate values only change integer places, so decimals stay at the
                    // default 2, though the heart-rate template shows no decimals.
                    case ParameterSourceType.HeartRateMonitor:
                        switch ((HeartRateMonitorParameterSourceType)Parameter.Parameter)
                        {
                            case HeartRateMonitorParameterSourceType.BeatsPerMinute:
                            case HeartRateMonitorParameterSourceType.EnergyUsedJoules:
                                FormatOptions.IntegerPlaces = 3;
                                break;
                            case HeartRateMonitorParameterSourceType.Flags:
                                FormatOptions.IntegerPlaces = 1;
                                break;
                        }
                        break;
                    case ParameterSourceType.GeoFencing:
                        // The source is treated as a region status when the text from its first ':'
                        // onward, prefixed with "{0}", equals the localised Status string.
                        // Those sources get a signed single digit; all others get 6 unsigned
                        // digits.
                        string geoFenSource = Parameter.Parameter as string;
                        if (geoFenSource.Contains(":") &&
                            string.Equals($"{{0}}{geoFenSource.Substring(geoFenSource.IndexOf(':'))}",
                                          GeoFencingSourceType.Status.LocalisedString()))
                        {
                            FormatOptions.AlwaysSigned = true;
                            FormatOptions.IntegerPlaces = 1;
                        }
                        else
                        {
                            FormatOptions.AlwaysSigned = false;
                            FormatOptions.IntegerPlaces = 6;
                        }

                        break;
                    // OLED delta-V only gains a sign; delta-T and lap distance also get 3 integer
                    // places and 2 decimals.
                    case ParameterSourceType.Oled:
                        switch ((OledParameterSourceType)Parameter.Parameter)
                        {
                            case OledParameterSourceType.DeltaV:
                                FormatOptions.AlwaysSigned = true;
                                break;
                            case OledParameterSourceType.DeltaT:
                                FormatOptions.IntegerPlaces = 3;
                                FormatOptions.DecimalPlaces = 2;
                                break;
                            case OledParameterSourceType.LapDistance:
                                FormatOptions.AlwaysSigned = true;
                                FormatOptions.IntegerPlaces = 3;
                                FormatOptions.DecimalPlaces = 2;
                                break;
                        }
                        break;
                }
            }

            // Suppression is released only when this method set it, after every option has been
            // written.
            if (supressIHasChanged)
                ClearSupressIHasChanged(this);
        }

        /// <summary>
        /// Runs on a worker task, so the new position and size are applied through the UI
        /// dispatcher; the fit is checked again afterwards and redraws when the new values fit.
        /// </summary>
        private static void SetNewFontSizeToMakeTextFit(TextElement textElement, int newFontSize, int xPos, int yPos)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (textElement != null)
                {
                    textElement.SetLocation(new Point(xPos, yPos));
                    textElement.TypeFaceOptions.Size = newFontSize;
                    textElement.CheckTextFits();
                }
            });
        }

        /// <summary>
        /// Plus and minus keys, both main and keypad, are marked handled on key-up so they go no
        /// further along the routed event.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Add || e.Key == Key.OemPlus || e.Key == Key.Subtract || e.Key == Key.OemMinus)
                e.Handled = true;
        }

        /// <summary>
        /// Replaces the editor's own click handling: the caret is placed by measuring this
        /// element's text at the click position, Shift extends the selection from the previous
        /// caret, and the new caret becomes the anchor for a drag.
        /// </summary>
        private void textEditor_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitialCaretIndex = textEditor.CaretIndex;
            // The position is taken relative to this element, and the measurement uses the
            // element's text and typeface rather than the editor's own layout.
            textEditor.CaretIndex = GetTextEditorCaretIndex(text, TypeFaceOptions, e.GetPosition(this).X);
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                int selectionStart = Math.Min(InitialCaretIndex, textEditor.CaretIndex);
                textEditor.Select(selectionStart, Math.Abs(InitialCaretIndex - textEditor.CaretIndex));
            }
            // Saved after the selection so a following drag selects from the click position.
            InitialCaretIndex = textEditor.CaretIndex;

            // Marked handled so the editor does not move the caret again from its own layout.
            e.Handled = true;
        }

        /// <summary>
        /// While the left button is held, the selection runs from the anchor to the character under
        /// the pointer, in either direction.
        /// </summary>
        private void textEditor_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                int caretIndex = GetTextEditorCaretIndex(text, TypeFaceOptions, e.GetPosition(this).X);
                int selectionStart = Math.Min(InitialCaretIndex, caretIndex);
                textEditor.Select(selectionStart, Math.Abs(InitialCaretIndex - caretIndex));
            }
        }

        /// <summary>
        /// On release the caret moves to the final pointer position and the selection is set from
        /// the anchor to it.
        /// </summary>
        private void textEditor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            textEditor.CaretIndex = GetTextEditorCaretIndex(text, TypeFaceOptions, e.GetPosition(this).X);
            int selectionStart = Math.Min(InitialCaretIndex, textEditor.CaretIndex);
            textEditor.Select(selectionStart, Math.Abs(InitialCaretIndex - textEditor.CaretIndex));
        }

        #endregion Private functions
    }
}
