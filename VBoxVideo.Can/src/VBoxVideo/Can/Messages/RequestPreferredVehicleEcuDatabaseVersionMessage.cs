namespace VBoxVideo.Can.Messages
{
    /// <summary>
    /// Asks for the vehicle ECU database format to load; it stays null when nobody answers.
    /// </summary>
    public class RequestPreferredVehicleEcuDatabaseVersionMessage
    {
        public int? PreferredVersion { get; set; }
    }
}
