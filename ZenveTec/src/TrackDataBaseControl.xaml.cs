using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Racelogic.Core;
using Racelogic.DataSource;
using Racelogic.FileRoutines;
using Racelogic.LapTiming;
using Racelogic.WPF.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for TrackDataBaseControl.xaml
	/// </summary>
	public partial class TrackdataBaseControl : UserControl, INotifyPropertyChanged
	{
        #region Constructor
        /// <summary>
        /// The delay timer is created before InitializeComponent, so a selection change raised
        /// while the XAML loads finds it ready.
        /// </summary>
        public TrackdataBaseControl()
        {
            TrackPreviewDelayTimer = new DispatcherTimer();
            TrackPreviewDelayTimer.Tick += new EventHandler(TrackPreviewDelayTimer_Tick);
            InitializeComponent();
        }
        #endregion Constructor

        #region Variables
        /// <summary>
        /// _trackPreviewImage.
        /// </summary>
        private ImageSource trackPreviewImage;
        #endregion
        #region Event Handlers
        /// <summary>
        /// Raised when a property in this object changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion Event Handlers

		#region Properties
		/// <summary>
		/// Gets the track preview image.
		/// </summary>
		public ImageSource TrackPreviewImage
		{
			get => this.trackPreviewImage;

			private set
			{
                // Dispatcher.Invoke lets the background load set the image and raise
                // PropertyChanged on the UI thread.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.trackPreviewImage = value;
				    this.OnNotify(nameof(this.TrackPreviewImage));
                }));
			}
		}

		private DispatcherTimer TrackPreviewDelayTimer { get; set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Creates the preview image.
        /// </summary>
		private void CreatePreviewImage(Point TrackSizeInMetres, Point[] TrackPositionInMetres)
		{
			// The preview is a square of TrackMapPreviewSize pixels, so each axis is scaled on its
			// own and the outline may stretch.
			double previewSize = (double)Application.Current.Resources["TrackMapPreviewSize"];
			double scaleX = previewSize / TrackSizeInMetres.X;
			double scaleY = previewSize / TrackSizeInMetres.Y;

			// These checks reset the scale to 0.00001 whenever it is not above zero within the
			// 1e-11 tolerance, so only a zero or negative scale is replaced.
			if (Maths.Compare(scaleX, 0, 0.00000000001) != ValueIs.Bigger)
			{
				scaleX = 0.00001;
			}
			if (Maths.Compare(scaleY, 0, 0.00000000001) != ValueIs.Bigger)
			{
				scaleY = 0.00001;
			}
            // The Polyline and RenderTargetBitmap are WPF objects, so they must be built on the UI
            // thread even when called from the loading task.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
		        Polyline thePolyline = new Polyline();
		        thePolyline.FillRule = FillRule.EvenOdd;
		        thePolyline.StrokeLineJoin = PenLineJoin.Round;
		        thePolyline.Fill = (SolidColorBrush)Application.Current.Resources["ImagesMainColourBrush"];
		
		        for (int point = 0; point < TrackPositionInMetres.Length; point++)
		        {
			        thePolyline.Points.Add(new Point(TrackPositionInMetres[point].X * scaleX, TrackPositionInMetres[point].Y * scaleY));
		        }
		
		        // The bitmap uses 96 DPI so one device-independent unit maps to one pixel.
		        RenderTargetBitmap theImage = new RenderTargetBitmap((int)previewSize, (int)previewSize, 96, 96, PixelFormats.Pbgra32);
		        thePolyline.Measure(new Size(previewSize, previewSize));
		        thePolyline.Arrange(new Rect(0.0, 0.0, previewSize, previewSize));
		        theImage.Render(thePolyline);
		        thePolyline = null;
		        this.TrackPreviewImage = theImage;
		        theImage = null;
            }));
        }

		/// <summary>
		/// Obtains the track data.
		/// </summary>
		/// <param name="cirData"></param>
		private void GetTrackData(RacelogicDataFile.ParsedData cirData)
		{
			// Latitude is negated so that north points up on screen, where Y grows downwards.
			Point minimumValues = new Point((double)cirData.Data.LongitudeMinutes[0], -(double)cirData.Data.LatitudeMinutes[0]);
			Point maximumValues = new Point((double)cirData.Data.LongitudeMinutes[0], -(double)cirData.Data.LatitudeMinutes[0]);
			Point trackSizeInMetres = new Point();
			Point[] coordinatesInMetres = new Point[] { };
			int positionCounter = 0;

			//satelite id might not always be present - so just check the size against the lat
			int sampleCount;
			if(cirData.Data.Satellites != null)
			{
				sampleCount = cirData.Data.Satellites.Count;
			}
			else
			{
				sampleCount = cirData.Data.LatitudeMinutes.Count;
			}
			for (int dataPoint = 0; dataPoint < sampleCount; dataPoint++)
			{
				// This negates the parsed data in place, so a second call on the same ParsedData
				// would flip the sign back.
				cirData.Data.LatitudeMinutes[dataPoint] *= -1;
				
				bool hasEnoughSatellites;
				if(cirData.Data.Satellites != null)
				{
					// Fixes from fewer than four satellites are left out of both the bounds and
					// the outline.
					hasEnoughSatellites = ((int)cirData.Data.Satellites[dataPoint]) >= 4;
				}
				else
				{
					//no Satellites channel available - so presume they are all enough to fix
					hasEnoughSatellites = true;
				}

				if (hasEnoughSatellites)
				{
					positionCounter++;
					minimumValues.X = Math.Min(minimumValues.X, (double)cirData.Data.LongitudeMinutes[dataPoint]);
					maximumValues.X = Math.Max(maximumValues.X, (double)cirData.Data.LongitudeMinutes[dataPoint]);
					minimumValues.Y = Math.Min(minimumValues.Y, (double)cirData.Data.LatitudeMinutes[dataPoint]);
					maximumValues.Y = Math.Max(maximumValues.Y, (double)cirData.Data.LatitudeMinutes[dataPoint]);

				}				
			}
			// If no sample passes the satellite check, nothing is drawn and the preview image
			// stays null.
			if (positionCounter > 0)
			{
				BasePoint.Clear();
				BasePoint.Calculate(-minimumValues.Y, minimumValues.X);
				// One minute of arc is taken as 1853 m, and longitude is scaled by BasePoint.Ratio
				// to narrow it with latitude. For example, 0.5 minutes of longitude with a ratio
				// of 0.6 gives 0.5 × 0.6 × 1853 ≈ 556 m.
				double centreOfLongitude = ((double)BasePoint.Longitude - minimumValues.X) * BasePoint.Ratio * 1853.0;
				double metresX = Math.Abs(((double)BasePoint.Longitude - maximumValues.X) * BasePoint.Ratio * 1853.0 - centreOfLongitude);
				double centreOfLatitude = ((double)BasePoint.Latitude - minimumValues.Y) * 1853.0;
				double metresY = Math.Abs(((double)BasePoint.Latitude - maximumValues.Y) * 1853.0 - centreOfLatitude);
				trackSizeInMetres = new Point(metresX, metresY);
				// The two passes must use the same satellite test, so the array has exactly one
				// slot per kept position.
				coordinatesInMetres = new Point[positionCounter];
				positionCounter = 0;
				for (int dataPoint = 0; dataPoint < sampleCount; dataPoint++)
				{
					
					bool hasEnoughSatellites;
					if (cirData.Data.Satellites != null)
					{
						hasEnoughSatellites = ((int)cirData.Data.Satellites[dataPoint]) >= 4;
					}
					else
					{
						//no Satellites channel available - so presume they are all enough to fix
						hasEnoughSatellites = true;
					}					
					
					if (hasEnoughSatellites)
					{
						coordinatesInMetres[positionCounter].X = Math.Abs(((double)BasePoint.Longitude - (double)cirData.Data.LongitudeMinutes[dataPoint]) * BasePoint.Ratio * 1853.0);
						// BasePoint.Latitude is negated because it was calculated from
						// -minimumValues.Y, which undoes the earlier flip.
						coordinatesInMetres[positionCounter].Y = Math.Abs(((double)-BasePoint.Latitude - (double)cirData.Data.LatitudeMinutes[dataPoint]) * 1853.0);
						positionCounter++;
					}
				}
				this.CreatePreviewImage(trackSizeInMetres, coordinatesInMetres);
			}
		}		

		/// <summary>
		/// Loads the cir file.
		/// </summary>
		private void LoadCirFile()
		{
			string filepath = ((TrackMapDataBase)Application.Current.Resources["TrackMapDataBase"]).PreviewCircuitFile;
			if (System.IO.File.Exists(filepath))
			{
				// Only latitude and longitude are requested; the satellite channel may then be
				// null, and the code handles that case.
				RacelogicDataFile.ParsedData cirData = RacelogicDataFile.LoadSynchronously(RacelogicDataFile.RequiredChannel.Latitude | RacelogicDataFile.RequiredChannel.Longitude, RacelogicDataFile.RequiredCalculatedChannel.None, filepath);
        		// An empty or missing channel is skipped, because GetTrackData reads index 0
        		// without checking.
        		if (cirData != null && cirData.Data.LatitudeMinutes != null && cirData.Data.LatitudeMinutes.Count != 0 && cirData.Data.LongitudeMinutes != null && cirData.Data.LongitudeMinutes.Count != 0)
				{
					this.GetTrackData(cirData);
				}
			}
		}

        /// <summary>
        /// Raises the propertychanged event.
        /// </summary>
        /// <param name="propertyName">The propertyname. Pass null to for all proeprties in the class to be updated.</param>
        private void OnNotify(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

		/// <summary>
		/// Sets up the preview image if the track map preview combobox selection has changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event argument.</param>
		private void TrackPreviewComboBox_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The change is acted on only when the combo box points to a circuit other than the
			// current preview circuit, so a repeat selection does not reload.
			if (string.Equals(e.PropertyName, "LivePreviewItem") && ((TrackMapDataBase)Application.Current.Resources["TrackMapDataBase"]).PreviewCircuit != (((LivePreviewComboBox)sender).LivePreviewItem))
			{
				// The old image is cleared at once, and a restarted 250 ms timer debounces fast
				// scrolling through the list.
				this.TrackPreviewImage = null;
				this.TrackPreviewDelayTimer.Stop();
				this.TrackPreviewDelayTimer.Interval = TimeSpan.FromMilliseconds(250);

				if (((LivePreviewComboBox)sender).LivePreviewItem != null)
				{
					((TrackMapDataBase)Application.Current.Resources["TrackMapDataBase"]).PreviewCircuit = (Circuit)((LivePreviewComboBox)sender).LivePreviewItem;
					this.TrackPreviewDelayTimer.Start();
				}
			}
		}

		/// <summary>
		/// Called when the track preview delaytimer ticks.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event argument.</param>
		private void TrackPreviewDelayTimer_Tick(object sender, EventArgs e)
		{
			this.TrackPreviewDelayTimer.Stop();
			// The circuit file is read off the UI thread, and the results go back to it through
			// Dispatcher.Invoke.
			System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
			{
				this.LoadCirFile();
			}));
		}
		#endregion
	}
}
