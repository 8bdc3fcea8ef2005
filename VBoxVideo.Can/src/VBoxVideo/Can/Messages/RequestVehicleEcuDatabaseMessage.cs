namespace VBoxVideo.Can.Messages
{
    /// <summary>
    /// Used to request the filepath of the currently used Vehicle ECU database.
    /// </summary>
    public class RequestVehicleEcuDatabaseMessage
    {
        /// <summary>
        /// Null until a receiver fills in the path of the database in use.
        /// </summary>
        public string EcuDatabasePath { get; set; }
    }
}
