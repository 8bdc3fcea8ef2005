/*
 * Shows a heart image bound to the heart-rate monitor's beats-per-minute parameter and used as a
 * data element. The constructor sets its defaults while change tracking is suppressed, and
 * Initialise later applies saved layout on the UI thread. Auto test toggles the image's visibility
 * on each tick, and ResetTestValue shows it again.
 */
using Racelogic.DataSource;
using Racelogic.LapTiming;
using Racelogic.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using ZenveTec.Settings;
using Racelogic.Core;
using Color = System.Windows.Media.Color;

namespace ZenveTec
{
    public partial class HeartRateElement : Element, ISupportsAutoTestValue, IHeartRateElement
    {
        internal static new int Count = 0;

        #region AutoTest
        private AutoTestValue automaticTestValue;
        /// <summary>
        /// Lazily created and calls CustomAutoUpdateTestValue on each tick, so the heart blinks
        /// during auto test.
        /// </summary>
        public AutoTestValue AutomaticTestValue => automaticTestValue ?? (automaticTestValue = new AutoTestValue(CustomAutoUpdateTestValue, 500));
        #endregion
        public override string BackgroundImage
        {
            // An empty stored image reports "heartrate", so the element always names a background.
            get => string.IsNullOrEmpty(base.BackgroundImage) ? "heartrate" : base.BackgroundImage;
            set => base.BackgroundImage = value;
        }

        protected override bool CanSelectBackgroundImage => false;

        public override bool MaintainAspectRatio { get => maintainAspectRatio; set => base.MaintainAspectRatio = value; }
        IParameterProperties IHeartRateElement.Parameter => Parameter;

        #region Constructor
        internal HeartRateElement()
            : base(ElementType.HeartRate)
        {
            // Suppression is held for the whole setup, so these default assignments do not mark a
            // new element as changed.
            SupressIHasChanged = true;
            SaveName = GetUniqueSaveName();
            Helper.GetImageSize(new Uri("pack://application:,,,/VBOXVideo;component/Images/Heart.png"), out double width, out double height);
            // The element starts at a third of the image's natural size, and OriginalSize keeps
            // that as the reference size.
            width /= 3;
            height /= 3;
            OriginalSize = new Size(width, height);
            Width = width;
            Height = height;
            Parameter.ParameterSource = ParameterSourceType.HeartRateMonitor;
            Parameter.Parameter = HeartRateMonitorParameterSourceType.BeatsPerMinute;
            IsBackgroundTransparent = true;
            BackgroundImageSource = BitmapFrame.Create(new Uri("pack://application:,,,/VBOXVideo;component/Images/Heart.png"));
            GeneralSettings generalSettings = (GeneralSettings)Application.Current.Resources["GeneralSettings"];
            ShowOutlineWhenBackgroundIsTransparent = false;
            SupressIHasChanged = false;

            InitializeComponent();
        }
        #endregion Constructor

        #region Methods
        public void ResetTestValue(bool elementIsSelected)
        {
            image.Visibility = Visibility.Visible;
        }

        protected internal override string GetUniqueSaveName(List<Element> elements = null)
        {
            // Numbers names from ImageElement.Count, so heart-rate and image elements draw from
            // one shared counter.
            return GetUniqueSaveName("HeartRate_", ref ImageElement.Count, elements);
        }

        internal void Initialise(Point location, bool isTransparent, string background, XAttribute group, string dataSource, List<VciBin> vciBins, Size? size = null, bool? maintainAspectRatio = null, string obdPid = null)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                LoadDefaultProperties(location, background, isTransparent, dataSource, group, vciBins, size, obdPid);
                // OriginalSize is re-captured from the loaded size, not the constructor's default.
                OriginalSize = new Size(Width, Height);
                if (maintainAspectRatio != null)
                {
                    // Applied only when a value was saved; otherwise the current setting stays.
                    MaintainAspectRatio = (bool)maintainAspectRatio;
                }
            });

            // Runs after the dispatcher call returns, so the loaded state is not reported as an
            // unsaved change.
            ClearHasChanged();
        }

        private void CustomAutoUpdateTestValue()
        {
            // Alternates between Hidden and Visible based on the current visibility.
            image.Visibility = image.IsVisible ? Visibility.Hidden : Visibility.Visible;
        }
        #endregion Methods
    }
}
