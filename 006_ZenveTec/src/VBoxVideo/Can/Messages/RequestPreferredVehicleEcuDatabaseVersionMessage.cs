using GalaSoft.MvvmLight;

namespace VBoxVideo.Can.Messages
{
    /// <summary>
    /// A view model used as a message, so its preferred version raises no change notice.
    /// </summary>
    public class RequestPreferredVehicleEcuDatabaseVersionMessage : ViewModelBase
    {
        public int? PreferredVersion { get; set; }
    }
}
