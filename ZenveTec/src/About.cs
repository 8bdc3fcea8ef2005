using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Racelogic.Core;
using Racelogic.Core.Win;
using Racelogic.Utilities;
using Racelogic.Utilities.Win;
using ZenveTec.Properties;
using ZenveTec.Settings;

namespace ZenveTec
{
    public class About : BasePropertyChanged
    {
        /// <summary>
        /// Backing field for IsVisible; it starts false, so the panel begins hidden.
        /// </summary>
        private bool isVisible;
        private UserSettings MySettings { get; } = Application.Current.Resources["UserSettings"] as UserSettings;

        public About()
        {
            this.Hyperlink = new Racelogic.Core.Win.RacelogicCommand(ExecuteHyperlink, CanExecuteHyperlink);
            this.OK = new Racelogic.Core.Win.RacelogicCommand(ExecuteOK, CanExecuteOK);
            
            Assembly assembly = Assembly.GetExecutingAssembly();
            object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            this.Copyright = ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            this.Version = GetVersion(assembly);
            this.Product = GetProductInfo(assembly);
            this.ProductVersion = this.Product + " " + this.Version;

            // Find the helper files folder - use the culture specific folder if this exists, otherwise
            // assume that they are in an 'en-gb' folder.
            FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
            // A UI culture of, for example, "fr-FR" points at a "fr-FR" subfolder beside the
            // executable.
            string culturePath = Path.Combine(fileInfo.DirectoryName, System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
            if (!Directory.Exists(culturePath))
            {
                culturePath = Path.Combine(fileInfo.DirectoryName, "en-GB");
            }

            // If neither folder exists, both manual paths stay null; File.Exists(null) returns
            // false, so the Exists properties read false and the hyperlink does nothing.
            if (Directory.Exists(culturePath))
            {
                this.SoftwareManualFile = Path.Combine(culturePath, "RLVBVD_Setup_Software_Manual.pdf");
                this.HardwareManualFile = Path.Combine(culturePath, "RLVBVD_Hardware_Manual.pdf");
            }
        }

        /// <summary>
        /// Null when the "TrackMapDataBase" resource is missing or is not a TrackMapDataBase.
        /// </summary>
        public string AboutCircuitDataBaseVersion => (Application.Current.Resources["TrackMapDataBase"] as TrackMapDataBase)?.VersionAsString;

        public string CircuitDataBaseVersion
        {
            get
            {
                if (string.IsNullOrWhiteSpace(AboutCircuitDataBaseVersion))
                {
                    return null;
                }

                // Drops everything before the first 'v' of either case and keeps the original
                // casing, so "Circuits v1.2" becomes "v1.2"; text with no 'v' is returned
                // unchanged.
                return AboutCircuitDataBaseVersion.ToLower().Contains("v") ? AboutCircuitDataBaseVersion.Substring(AboutCircuitDataBaseVersion.ToLower().IndexOf("v")) : AboutCircuitDataBaseVersion;
            }
        }

        /// <summary>
        /// Prefixes the localized database label, giving for example "&lt;label&gt; V3.17"; empty
        /// or null version gives null.
        /// </summary>
        public string AboutVehicleCanDataBaseVersion => (string.IsNullOrWhiteSpace(VehicleCanDataBaseVersion) ? null : $"{Resources.VehicleDatabase} {VehicleCanDataBaseVersion}");

        public string VehicleCanDataBaseVersion
        {
            get
            {
                // Needs a CanSettings resource under "CanSettings"; otherwise the dereference
                // throws.
                VehicleEcuDataBase database = (Application.Current.Resources["CanSettings"] as CanSettings).VehicleDataBase;
                // FileFormatVersion is cast to int, so format 3 with data version 17 yields
                // "V3.17".
                return database == null || database.Data == null ? null : $"V{(int)database.Data.FileFormatVersion}.{database.Data.Version}";
            }
        }

        public string Copyright { get; private set; }

        public string HardwareManualFile { get; private set; }

        /// <summary>
        /// Checked on each read, so the result reflects whether the file exists when the binding
        /// reads it.
        /// </summary>
        public bool HardwareManualExists => File.Exists(this.HardwareManualFile);

        public ICommand Hyperlink { get; private set; }

        #region Properties

        public bool IsVisible
        {
            get => this.isVisible;

            set
            {
                // Acts only on a real change, so repeated sets neither re-run the update check nor
                // start another background task.
                if (this.isVisible != value)
                {
                    if (value)
                    {
                        // The version properties raise no notifications of their own, so they are
                        // re-raised here on showing to refresh their bound text.
                        VVBHD.CheckForAutoElementUpdate();
                        
                        RaisePropertyChanged(nameof(CircuitDataBaseVersion));
                        RaisePropertyChanged(nameof(AboutCircuitDataBaseVersion));
                        RaisePropertyChanged(nameof(VehicleCanDataBaseVersion));
                        RaisePropertyChanged(nameof(AboutVehicleCanDataBaseVersion));
                    }

                    this.isVisible = value;
                    RaisePropertyChanged();
                    (Application.Current.Resources["ViewProperties"] as ViewProperties).ActiveButton = ActiveButtonType.None;

                    if (!value)
                    {
                         // Runs on a thread-pool thread and is not awaited, so hiding returns
                         // before this work finishes.
                         Task.Factory.StartNew(() =>
                         {
                             VVBHD.RunFixForAdornerLayerBug(false);

                             VVBHD.IsAutoElementUpdateRequired();
                         });
                    }
                }
            }
        }

        public ICommand OK { get; private set; }

        public string Product { get; private set; }

        public string ProductVersion { get; private set; }

        public string SoftwareManualFile { get; private set; }

        public bool SoftwareManualExists => File.Exists(this.SoftwareManualFile);

        public string Version { get; private set; }

        private bool AutoUpdateElementsRequired { get; set; }

        #endregion

        internal static string GetProductInfo(Assembly assembly)
        {
            object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            // Uses the first title attribute; throws if the assembly has none.
            return ((AssemblyTitleAttribute)attributes[0]).Title;
        }

        internal static string GetVersion(Assembly assembly)
        {
            object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
            // A missing file version attribute falls back to "0.0.0".
            string version = attributes.Length == 0 ? "0.0.0" : ((AssemblyFileVersionAttribute)attributes[0]).Version;
            if (version.Contains("*"))
            {
                // Wildcards are replaced so Version can parse, e.g. "1.2.*" becomes "1.2.0".
                version = version.Replace('*', '0');
            }

            // Ignore revision number from version
            Version v1 = new Version(version);
            v1 = new Version(v1.Major, v1.Minor, v1.Build);
            return $"V{v1.Major}.{v1.Minor} b{v1.Build}";
        }

        private bool CanExecuteHyperlink(object param)
        {
            // Comparison is exact and case-sensitive; a null, non-string or any other text
            // disables the command.
            return param is string && (string.Equals("Software", (string)param) || string.Equals("Hardware", (string)param));
        }

        private bool CanExecuteOK(object param)
        {
            return true;
        }

        private void ExecuteHyperlink(object param)
        {
            switch ((string)param)
            {
                case "Software":
                    if (File.Exists(this.SoftwareManualFile))
                    {
                        // UseShellExecute lets the OS open the PDF in its associated viewer rather
                        // than trying to run it as a program.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(this.SoftwareManualFile) { UseShellExecute = true });
                    }

                    break;

                case "Hardware":
                    if (File.Exists(this.HardwareManualFile))
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(this.HardwareManualFile) { UseShellExecute = true });
                    }

                    break;
            }
        }

        private void ExecuteOK(object param)
        {
            // Toggles rather than closes, so the same command both shows and hides the panel.
            this.IsVisible = !this.IsVisible;
        }
    }
}
