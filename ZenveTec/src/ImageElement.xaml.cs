/*
 * Places a static picture element whose only required content is a background image. The
 * constructor rejects a null or empty image name, and the Initialise overloads load saved
 * placement on the UI thread or copy another image element's picture.
 */
using Racelogic.DataSource;
using Racelogic.LapTiming;
using Racelogic.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using ZenveTec.Settings;
using System.Windows.Threading;
using Color = System.Windows.Media.Color;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ImageElement.xaml
    /// </summary>
    public partial class ImageElement : Element, IUndo
    {
        #region --- Public/Internal Methods / Properties ---
        internal static new int Count = 0;

        #region Constructor/Destructor
        internal ImageElement(string image)
            : base(ElementType.Image)
        {
            // The save name, which advances Count, is assigned before the argument check, so a
            // rejected image still uses up a number.
            SaveName = GetUniqueSaveName();
            InitializeComponent();
            if (string.IsNullOrEmpty(image))
            {
                throw new ArgumentException("Cannot be null or empty", nameof(image));
            }
            BackgroundImage = image;
        }
        #endregion Constructor/Destructor

        #region General Element Methods / Properties

        #region Properties

        public override bool IsOkToSave => true;

        #endregion Properties

        #region Methods

        #endregion Methods
        #endregion General Element Methods / Properties
        protected internal override string GetUniqueSaveName(List<Element> elements = null)
        {
            return GetUniqueSaveName("Image_", ref Count, elements);
        }

        internal void Initialise(Point location, string backgroundImage, XAttribute group, Size? size = null, bool? maintainAspectRatio = null)
        {
            Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Image elements are loaded as non-transparent, with no data
                                    // source, VCI bins or OBD PID.
                                    LoadDefaultProperties(location, backgroundImage, false, "", group, null, size, null);
                                    if (maintainAspectRatio != null)
                                    {
                                        // Aspect-ratio locking changes only when a saved value is
                                        // supplied.
                                        MaintainAspectRatio = (bool)maintainAspectRatio;
                                    }
                                });
        }

        internal void Initialise(Point newLocation, ImageElement imageElement)
        {
            // Copies only the picture, with no group, size or aspect-ratio setting.
            Initialise(newLocation, imageElement.backgroundImage, null);
        }
        #endregion --- Public/Internal Methods / Properties ---
    }
}
