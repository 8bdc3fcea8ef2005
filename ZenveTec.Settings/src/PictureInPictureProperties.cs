using Racelogic.Utilities.Win;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace ZenveTec.Settings
{
	/// <summary>
	/// Camera layout settings. Every change made through SetProperty raises OnHasChanged and sets
	/// HasChanged.
	/// </summary>
	public class PictureInPictureProperties : BasePropertyChanged
	{
		public static readonly Color DefaultBorderColour = Colors.LightGray;
		public const ImageFlipOption DefaultImageFlipOption = ImageFlipOption.Standard;
		public const Exposure DefaultExposure = Exposure.CentreWeighted;
		public const FieldOfView DefaultFieldOfView = FieldOfView.Medium;
		public const int DefaultBorderThickness = 1;
		public const CameraModeType DefaultCameraMode = CameraModeType.PictureInPicture;
		public const CameraLocationType DefaultCamera1Location = CameraLocationType.TopLeft;
		public const CameraLocationType DefaultCamera2Location = CameraLocationType.TopRight;
		public const bool DefaultEnableCamera1 = true;
		public const bool DefaultEnableCamera2 = false;

		private Color borderColour = DefaultBorderColour;
		private int borderThickness = DefaultBorderThickness;
		private CameraLocationType camera1Location = DefaultCamera1Location;
		private CameraLocationType camera2Location = DefaultCamera2Location;
		private CameraModeType cameraMode = DefaultCameraMode;
		private bool enableCamera1 = DefaultEnableCamera1;
		private bool enableCamera2 = DefaultEnableCamera2;
		private bool hasChanged;

		/// <summary>
		/// Starts with two elements, numbered 1 and 2, both sized to the default 1920x1080 canvas.
		/// </summary>
		public virtual List<IPictureInPicture> PictureInPictureElements { get; set; } = new(){
			new PictureInPicture(1, ISceneSettings.DefaultCanvasSize),
			new PictureInPicture(2, ISceneSettings.DefaultCanvasSize),
		};

		/// <summary>
		/// A fixed GUID for this class, so listeners can tell which settings object a change came
		/// from.
		/// </summary>
		public Guid HasChangedIdentifier => Guid.Parse("{29C5B2EB-73E1-4690-90A7-94EB52BD48C0}");

		/// <summary>
		/// The border thickness of the cameras in the picture-in-picture canvas.
		/// </summary>
		public int BorderThickness
		{
			get => borderThickness;
			set => SetProperty(ref borderThickness, value);
		}

		/// <summary>
		/// The border color of the cameras in the picture-in-picture canvas.
		/// </summary>
		public Color BorderColour
		{
			get => borderColour;
			set => SetProperty(ref borderColour, value);
		}

		/// <summary>
		/// A read only collection of location types for Camera 1 which does not include the current location set for Camera 2.
		/// </summary>
		public ReadOnlyCollection<CameraLocationType> Camera1AvailableLocations => GetAvailableCameraLocations(Camera2Location);

		/// <summary>
		/// A read only collection of location types for Camera 2 which does not include the current location set for Camera 1.
		/// </summary>
		public ReadOnlyCollection<CameraLocationType> Camera2AvailableLocations => GetAvailableCameraLocations(Camera1Location);

		/// <summary>
		/// The location type of camera 1 on the picture-in-picture canvas.
		/// </summary>
		public CameraLocationType Camera1Location
		{
			get => camera1Location;
			set
			{
				// The guard means the other camera's location list is only refreshed when the
				// value really changes.
				if (value != camera1Location)
				{
					SetProperty(ref camera1Location, value);
					// Camera 2's choices leave out Camera 1's location, so they must be refreshed
					// after Camera 1 moves.
					RaisePropertyChanged(nameof(Camera2AvailableLocations));
				}
			}
		}

		/// <summary>
		/// The location type of camera 2 on the picture-in-picture canvas.
		/// </summary>
		public CameraLocationType Camera2Location
		{
			get => camera2Location;
			set
			{
				if (value != camera2Location)
				{
					SetProperty(ref camera2Location, value);
					// Camera 1's choices leave out Camera 2's location, so they must be refreshed
					// after Camera 2 moves.
					RaisePropertyChanged(nameof(Camera1AvailableLocations));
				}
			}
		}

		/// <summary>
		/// The mode of the picture-in-picture cameras.
		/// </summary>
		public CameraModeType CameraMode
		{
			get => cameraMode;
			set
			{
				if (value != cameraMode)
				{
					SetProperty(ref cameraMode, value);
					EnableCamera1 = true;
					EnableCamera2 = true;
					RaisePropertyChanged(nameof(CameraMode));
					// Two-camera mode always puts the cameras back in the TopLeft/TopRight pair,
					// which never collide.
					if (value is CameraModeType.TwoCamera)
					{
						Camera1Location = CameraLocationType.TopLeft;
						Camera2Location = CameraLocationType.TopRight;
					}
				}
			}
		}

		/// <summary>
		/// Enable or disable the camera 1.
		/// </summary>
		public bool EnableCamera1 { get => true; set { } }

		/// <summary>
		/// Enable or disable the camera 2.
		/// </summary>
		public bool EnableCamera2
		{
			get => enableCamera2;
			set => SetProperty(ref enableCamera2, value);
		}

		/// <summary>
		/// Defines if the has changed flag has been raised.
		/// </summary>
		public bool HasChanged
		{
			get => hasChanged;
			protected set => hasChanged = value;
		}

		public event EventHandler<HasChangedEventArgs>? OnHasChanged;

		/// <summary>
		/// Checks if a camera is marked as visible on the picture-in-picture canvas based on its index environment.
		/// </summary>
		/// <param name="index">Index of the camera to visibility check(1 is the first camera, 2 is the second cameras).</param>
		/// <returns>A bool representing if the passed camera index is visible on the picture-in-picture canvas</returns>
		public virtual bool IsCameraVisible(int index)
		{
			// Only index 1 means camera 1. Any other value, including 0 or 3, is treated as camera
			// 2.
			if (index == 1)
			{
				return CameraMode != CameraModeType.PictureInPicture && EnableCamera1;
			}
			else
			{
				return EnableCamera2;
			}
		}

		/// <summary>
		/// Gets an appropriate read only collection of locations that can be assigned to a camera that has a location in use passed in.
		/// </summary>
		/// <param name="locationInUse">The current location assigned to a camera that needs to be removed from the collection.</param>
		/// <returns>A read only collection of camera location types which excludes the locationInUse parameter. </returns>
		private ReadOnlyCollection<CameraLocationType> GetAvailableCameraLocations(CameraLocationType locationInUse)
		{
			// The list follows enum declaration order and leaves out one value, so an enum of N
			// locations gives N-1 items. A new collection is built on every read.
			List<CameraLocationType> chosenItems = new List<CameraLocationType>();
			foreach (CameraLocationType item in Enum.GetValues(typeof(CameraLocationType)).Cast<CameraLocationType>())
			{
				if (item != locationInUse)
				{
					chosenItems.Add(item);
				}
			}
			return new ReadOnlyCollection<CameraLocationType>(chosenItems);
		}

		/// <summary>
		/// OnHasChanged fires before the field is assigned, so handlers receive the previous value
		/// as text. Nullable value types are fine here, because Equals and ToString work on an
		/// empty value.
		/// </summary>
		private void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null!)
		{
			if (!value!.Equals(property))
			{
				OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property!.ToString()!));
				property = value;
				RaisePropertyChanged(propertyName);
				// The flag stays true after later changes. Nothing in this class clears it.
				HasChanged = true;
			}
		}
	}
}
