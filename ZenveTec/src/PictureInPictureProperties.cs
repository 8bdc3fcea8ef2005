using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Racelogic.Utilities;
using ZenveTec.Settings;
using IPictureInPicture = ZenveTec.Settings.IPictureInPicture;

namespace ZenveTec
{
    /// <summary>
    /// A helper class that collects loaded picture in picture elements and provides their settings
    /// <para/>
    /// Also provides default values for the picture in picture element
    /// </summary>
    public class PictureInPictureProperties : Settings.PictureInPictureProperties
    {
        /// <summary>
        /// Gets or sets the picture in picture elements.
        /// </summary>
        /// <value>The picture in picture elements.</value>
        public override List<IPictureInPicture> PictureInPictureElements
        {
            // The list is rebuilt from the scene canvas on every read, so it always reflects the
            // currently loaded elements and never holds its own copy.
            get => ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements
                                                                              .Where(e => e.ElementType == ElementType.PiP)
                                                                              .Select(e => (IPictureInPicture)e)
                                                                              .ToList();
            // Assignments are ignored because the getter always derives the list from the scene
            // canvas.
            set { }
        }

        #region Public Methods

        /// <summary>
        /// Clears the <see cref="Settings.PictureInPictureProperties.HasChanged"/> flag
        /// </summary>
        internal void ClearHasChanged()
        {
            HasChanged = false;
        }

        /// <summary>
        /// Resets the <see cref="PictureInPictureProperties"/> initialisation
        /// </summary>
        internal void Reset()
        {
            // Restores the default picture-in-picture settings: picture-in-picture mode, only camera 1
            // enabled, camera 1 top left and camera 2 top right.
            BorderColour = DefaultBorderColour;
            BorderThickness = DefaultBorderThickness;
            CameraMode = CameraModeType.PictureInPicture;
            EnableCamera1 = true;
            EnableCamera2 = false;
            Camera1Location = CameraLocationType.TopLeft;
            Camera2Location = CameraLocationType.TopRight;

            ((ViewProperties)Application.Current.Resources["ViewProperties"]).PropertyChanged += ViewPropertiesPropertyChanged;
            // Cleared last, so the default values assigned above do not count as user changes.
            ClearHasChanged();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Handles the <see cref="PropertyChangedEventHandler"/> event of the <see cref="ViewProperties"/> instance
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data</param>
        private void ViewPropertiesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only when ActiveView changes to the picture-in-picture view, and unsubscribes
            // before enabling camera 2, so this happens once per Reset.
            if (string.Equals(e.PropertyName, "ActiveView")
                && ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView == ViewType.PictureInPicture)
            {
                ((ViewProperties)Application.Current.Resources["ViewProperties"]).PropertyChanged -= ViewPropertiesPropertyChanged;
                EnableCamera2 = true;
            }
        }

        #endregion Private Methods
    }
}
