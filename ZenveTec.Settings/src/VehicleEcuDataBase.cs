using Racelogic.CanPackage;
using Racelogic.Utilities.Win;
using System;
using System.Threading.Tasks;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Contains a can data base of can data and related functions.
    /// </summary>
    public class VehicleEcuDataBase : BasePropertyChanged
    {
        /// <summary>
        /// Locks access to the related property.
        /// </summary>
        public readonly object DataLock = new object();

        /// <summary>
        /// Locks access to the related property.
        /// </summary>
        public readonly object IsLoadingLock = new object();

        /// <summary>
        /// Simple field as it is linked to its associated lock.
        /// </summary>
        private PackageData data;

        /// <summary>
        /// Simple field as it is linked to its associated lock.
        /// </summary>
        private bool _isLoading;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="loadAsync">Whether to load the database asynchronously.</param>
        /// <param name="fileName">File to load in to the database or, if empty, the default file.</param>
        /// <param name="databaseFormat">The database format to load.</param>
        public VehicleEcuDataBase(bool loadAsync = true, string fileName = "", int? databaseFormat = null)
        {
            // In async mode Data stays null and IsLoading stays true until the load finishes; the
            // task is not awaited, so a load failure is not seen by the caller.
            if (loadAsync)
            {
                IsLoading = true;
                _ = GetVehicleDataBase(fileName, databaseFormat);
            }
            else
            {
                // Synchronous load writes the field directly, so no change notification is raised.
                data = CANPackage.CheckForUpdatesAndLoad(fileName, databaseFormat);
            }
        }

        /// <summary>
        /// Thread safe access to the data field.
        /// </summary>
        public PackageData Data
        {
            get
            {
                // Reads without taking DataLock; only writes are locked.
                return data;
            }
            protected set
            {
                // Notification is raised inside the lock, so handlers run while it is held and
                // should not wait on another thread that needs it.
                lock (DataLock)
                {
                    data = value;
                    RaisePropertyChanged(nameof(Data));
                }
            }
        }

        /// <summary>
        /// Sets the loading boolean to use the associated lock.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                lock (IsLoadingLock)
                {
                    return _isLoading;
                }
            }
            protected set
            {
                lock (IsLoadingLock)
                {
                    _isLoading = value;
                }
            }
        }

        /// <summary>
        /// Creates the databse in asyncronous mode.
        /// </summary>
        /// <param name="fileName">File to load in to the database or, if empty, the default EcuHip file.</param>
        /// <returns>Waits for the task.</returns>
        protected async Task GetVehicleDataBase(string fileName, int? databaseFormat = null)
        {
            try
            {
                Data = await CANPackage.CheckForUpdatesAndLoadAsync(fileName, databaseFormat);
            }
            finally
            {
                // Cleared in finally so IsLoading always ends false, even when loading throws.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Creates the databse in asyncronous mode.
        /// </summary>
        /// <param name="fileName">File to load in to the database or, if empty, the default EcuHip file.</param>
        /// <returns>Waits for the task.</returns>
        protected async Task GetVehicleDataBaseWithoutCanFD(string fileName, int? databaseFormat = null)
        {
            try
            {
                // Same as GetVehicleDataBase but loads through the path that leaves out CAN FD
                // data.
                Data = await CANPackage.CheckForUpdatesAndLoadWithoutCanFDAsync(fileName, databaseFormat);
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
