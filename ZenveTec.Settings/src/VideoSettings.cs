using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Utilities.Win;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace ZenveTec.Settings
{
	/// <summary>
	/// Video encoding settings. Which options exist and their defaults depend on the product
	/// reported through the messenger.
	/// </summary>
	public class VideoSettings : BasePropertyChanged
	{
		public const bool DefaultIsVariableRate = true;
		public const int DefaultMaxBFrames = 0;

		private VideoFormatType format;
		private bool hasChanged;
		private bool? isVariableRate;
		private int? maxBFrames;
		private bool noCameraNoVideo;
		private FramesPerSecondType? framesPerSecond;
		private VideoQualityType? quality;
		private bool framesPerSecondEnabled = true;
		public ObservableCollection<FramesPerSecondType> AvailableFramesPerSecond { get; private set; } = new();

		/// <summary>
		/// Initializes a new instance of the <see cref="VideoSettings"/> class, which can change frames per second
		/// </summary>
		/// <param name="isEditable">a boolean value determining if the user has access to low level video parameters</param>
		public VideoSettings(bool isEditable = false, bool canChangeUpdateRate = false)
		{
			IsEditable = isEditable;
			CanChangeUpdateRate = canChangeUpdateRate;
			Reset();
		}

		/// <summary>
		/// A default property determining what the default FramesPerSecond would be on higher FPS devices.
		/// </summary>
		protected FramesPerSecondType DefaultFramesPerSecond { get; set; } = FramesPerSecondType.Thirty;

		/// <summary>
		/// Gets a value indicating wether or not the device the user is using can change update the device's update rate.
		/// </summary>
		public bool CanChangeUpdateRate { get; private set; }

		/// <summary>
		/// The format of the video.
		/// </summary>
		public virtual VideoFormatType Format
		{
			get => format;
			set
			{
				// Format bypasses SetProperty, so changing it never sets HasChanged or raises
				// OnHasChanged.
				if (format != value)
				{
					format = value;
					RaisePropertyChanged(nameof(Format));
				}
			}
		}

		/// <summary>
		/// The frames per second of the video.
		/// </summary>
		public FramesPerSecondType? FramesPerSecond
		{
			get => framesPerSecond;
			set => SetProperty(ref framesPerSecond, value);
		}

		/// <summary>
		/// Whether or not the frames per second property can be changed.
		/// </summary>
		public bool FramesPerSecondEnabled
		{
			get => framesPerSecondEnabled;
			set
			{
				// Raises a notification even when the value is unchanged, and does not mark the
				// settings as changed.
				framesPerSecondEnabled = value;
				RaisePropertyChanged(nameof(FramesPerSecondEnabled));
			}
		}

		/// <summary>
		/// Defines if the has changed flag has been raised.
		/// </summary>
		public bool HasChanged
		{
			get => hasChanged;
			private set => hasChanged = value;
		}

		/// <summary>
		/// Determines whether the software should enable user access to all video settings parameters.
		/// <para>When set to false, some video parameters can be predetermined by <see cref="Product"/>,
		/// For example, it's assumed that users want <see cref="IsVariableRate"/> to be true,
		/// for any product other than the <see cref="ProductType.HD1"/>, and false for the HD1.</para>
		/// </summary>
		public bool IsEditable { get; private set; }

		/// <summary>
		/// If true the video will have a variable frame rate.
		/// </summary>
		public bool? IsVariableRate
		{
			get
			{
				if (IsEditable)
				{
					return isVariableRate;
				}
				// Locked-down value: null for HD1 and the default for every other product,
				// whatever was stored.
				return Product == ProductType.HD1 ? null : DefaultIsVariableRate;
			}
			set => SetProperty(ref isVariableRate, value);
		}

		/// <summary>
		/// The maximum number of B-Frames that can be used to encode the video.
		/// </summary>
		public int? MaxBFrames
		{
			get
			{
				if (IsEditable)
				{
					return maxBFrames;
				}
				// Locked-down value: null for HD1 and 0 for every other product.
				return Product == ProductType.HD1 ? null : DefaultMaxBFrames;
			}
			set => SetProperty(ref maxBFrames, value);
		}

		/// <summary>
		/// When true doesn't record video if a camera is not connected.
		/// </summary>
		public bool NoCameraNoVideo
		{
			get => noCameraNoVideo;
			set => SetProperty(ref noCameraNoVideo, value);
		}

		/// <summary>
		/// The quality of the video.
		/// </summary>
		public VideoQualityType? Quality
		{
			get => quality;
			set => SetProperty(ref quality, value, nameof(Quality));
		}

		private ProductType Product
		{
			get
			{
				// Each read sends a fresh request and returns whatever the registered recipient
				// put in the response.
				RequestProductMessage message = RequestProductMessage.Create();
				WeakReferenceMessenger.Default.Send(message);
				return message.Response;
			}
		}

		/// <summary>
		/// Clears the <see cref="HasChanged"/> flag.
		/// </summary>
		public void ClearHasChanged()
		{
			HasChanged = false;
		}

		/// <summary>
		/// Resets the video settings to defaults
		/// </summary>
		public void Reset()
		{
			RequestProductMessage message = RequestProductMessage.Create();
			WeakReferenceMessenger.Default.Send(message);

			Format = VideoFormatType.Hd1920x1080;
			NoCameraNoVideo = false;
			FramesPerSecond = null;

			// Builds the frame rate choices before the product-specific encoder options.
			UpdateAvailableFramesPerSecond(Product);

			if (Product == ProductType.HD1)
			{
				Quality = null;
				MaxBFrames = null;
				// The field is written directly, so no change notification is raised for it.
				isVariableRate = null;
			}
			else
			{
				Quality = VideoQualityType.Medium;
				MaxBFrames = DefaultMaxBFrames;
				IsVariableRate = DefaultIsVariableRate;
			}

			// The assignments above may have set HasChanged, so it is cleared last to leave a
			// reset object unmodified.
			ClearHasChanged();
		}

		protected void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null!)
		{
			if (!value!.Equals(property))
			{
				OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property!.ToString()!));
				property = value;
				RaisePropertyChanged(propertyName);
				HasChanged = true;
			}
		}

		public Guid HasChangedIdentifier => Guid.Parse("{D3C48CE8-E98B-4297-BB86-FC42F9B87125}");

		public event EventHandler<HasChangedEventArgs>? OnHasChanged;

		private void UpdateAvailableFramesPerSecond(ProductType product)
		{
			// Thirty is always offered. Sixty is added only for HD2 when the update rate can be
			// changed, and then the default rate is selected. Without CanChangeUpdateRate,
			// FramesPerSecond is left as it was.
			AvailableFramesPerSecond.Clear();
			AvailableFramesPerSecond.Add(FramesPerSecondType.Thirty);
			if (CanChangeUpdateRate)
			{
				if (product == ProductType.HD2)
				{
					AvailableFramesPerSecond.Add(FramesPerSecondType.Sixty);
					FramesPerSecond = DefaultFramesPerSecond;
				}
				else
				{
					FramesPerSecond = null;
				}
			}
		}
	}
}
