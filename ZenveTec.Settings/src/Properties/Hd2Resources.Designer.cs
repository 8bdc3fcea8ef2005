namespace ZenveTec.Settings.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Hd2Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Hd2Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZenveTec.Settings.Properties.Hd2Resources", typeof(Hd2Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }
        
        public static string Acceleration {
            get {
                return ResourceManager.GetString("Acceleration", resourceCulture);
            }
        }
        
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        public static string AddGroupToLibrary {
            get {
                return ResourceManager.GetString("AddGroupToLibrary", resourceCulture);
            }
        }
        
        public static string Auto {
            get {
                return ResourceManager.GetString("Auto", resourceCulture);
            }
        }
        
        public static string Space {
            get {
                return ResourceManager.GetString("Space", resourceCulture);
            }
        }
        
        public static string CanAvailable {
            get {
                return ResourceManager.GetString("CanAvailable", resourceCulture);
            }
        }
        
        public static string CanClearAll {
            get {
                return ResourceManager.GetString("CanClearAll", resourceCulture);
            }
        }
        
        public static string CanExportCsv {
            get {
                return ResourceManager.GetString("CanExportCsv", resourceCulture);
            }
        }
        
        public static string CanSelected {
            get {
                return ResourceManager.GetString("CanSelected", resourceCulture);
            }
        }
        
        public static string AddRegion {
            get {
                return ResourceManager.GetString("AddRegion", resourceCulture);
            }
        }
        
        public static string AddToLibrary {
            get {
                return ResourceManager.GetString("AddToLibrary", resourceCulture);
            }
        }
        
        public static string Advanced {
            get {
                return ResourceManager.GetString("Advanced", resourceCulture);
            }
        }
        
        public static string AdvancedLoggingOptions {
            get {
                return ResourceManager.GetString("AdvancedLoggingOptions", resourceCulture);
            }
        }
        
        public static string AlcTip {
            get {
                return ResourceManager.GetString("AlcTip", resourceCulture);
            }
        }
        
        public static string AlternateDisplay {
            get {
                return ResourceManager.GetString("AlternateDisplay", resourceCulture);
            }
        }
        
        public static string AlwaysSigned {
            get {
                return ResourceManager.GetString("AlwaysSigned", resourceCulture);
            }
        }
        
        public static string AnalogueModule {
            get {
                return ResourceManager.GetString("AnalogueModule", resourceCulture);
            }
        }
        
        public static string AntiClockwise {
            get {
                return ResourceManager.GetString("AntiClockwise", resourceCulture);
            }
        }
        
        public static string ApplicationTitle {
            get {
                return ResourceManager.GetString("ApplicationTitle", resourceCulture);
            }
        }
        
        public static string Arrange {
            get {
                return ResourceManager.GetString("Arrange", resourceCulture);
            }
        }
        
        public static string Audio {
            get {
                return ResourceManager.GetString("Audio", resourceCulture);
            }
        }
        
        public static string Audio_External {
            get {
                return ResourceManager.GetString("Audio_External", resourceCulture);
            }
        }
        
        public static string Audio_Internal {
            get {
                return ResourceManager.GetString("Audio_Internal", resourceCulture);
            }
        }
        
        public static string AutoDetect {
            get {
                return ResourceManager.GetString("AutoDetect", resourceCulture);
            }
        }
        
        public static string Automatic {
            get {
                return ResourceManager.GetString("Automatic", resourceCulture);
            }
        }
        
        public static string AutomaticallyCheckForUpdates {
            get {
                return ResourceManager.GetString("AutomaticallyCheckForUpdates", resourceCulture);
            }
        }
        
        public static string AutomaticLevelControl {
            get {
                return ResourceManager.GetString("AutomaticLevelControl", resourceCulture);
            }
        }
        
        public static string AutoTrackWillAppearHere {
            get {
                return ResourceManager.GetString("AutoTrackWillAppearHere", resourceCulture);
            }
        }
        
        public static string Background {
            get {
                return ResourceManager.GetString("Background", resourceCulture);
            }
        }
        
        public static string BackgroundImageNotSet {
            get {
                return ResourceManager.GetString("BackgroundImageNotSet", resourceCulture);
            }
        }
        
        public static string Bar {
            get {
                return ResourceManager.GetString("Bar", resourceCulture);
            }
        }
        
        public static string Bar1 {
            get {
                return ResourceManager.GetString("Bar1", resourceCulture);
            }
        }
        
        public static string BarErrors {
            get {
                return ResourceManager.GetString("BarErrors", resourceCulture);
            }
        }
        
        public static string Bars {
            get {
                return ResourceManager.GetString("Bars", resourceCulture);
            }
        }
        
        public static string BaudRateRequired {
            get {
                return ResourceManager.GetString("BaudRateRequired", resourceCulture);
            }
        }
        
        public static string BearingToTarget {
            get {
                return ResourceManager.GetString("BearingToTarget", resourceCulture);
            }
        }
        
        public static string BeatsPerMinute {
            get {
                return ResourceManager.GetString("BeatsPerMinute", resourceCulture);
            }
        }
        
        public static string BeepAtEndOfTest {
            get {
                return ResourceManager.GetString("BeepAtEndOfTest", resourceCulture);
            }
        }
        
        public static string BeepAtSpeed {
            get {
                return ResourceManager.GetString("BeepAtSpeed", resourceCulture);
            }
        }
        
        public static string BeepOnce {
            get {
                return ResourceManager.GetString("BeepOnce", resourceCulture);
            }
        }
        
        public static string BeginTypingToSearchLibrary {
            get {
                return ResourceManager.GetString("BeginTypingToSearchLibrary", resourceCulture);
            }
        }
        
        public static string BestLap {
            get {
                return ResourceManager.GetString("BestLap", resourceCulture);
            }
        }
        
        public static string BestLapMediaReset {
            get {
                return ResourceManager.GetString("BestLapMediaReset", resourceCulture);
            }
        }
        
        public static string BestLapMediaReset1 {
            get {
                return ResourceManager.GetString("BestLapMediaReset1", resourceCulture);
            }
        }
        
        public static string BestLapMediaResetToolTip {
            get {
                return ResourceManager.GetString("BestLapMediaResetToolTip", resourceCulture);
            }
        }
        
        public static string BestLapPowerReset {
            get {
                return ResourceManager.GetString("BestLapPowerReset", resourceCulture);
            }
        }
        
        public static string BestLapTime {
            get {
                return ResourceManager.GetString("BestLapTime", resourceCulture);
            }
        }
        
        public static string BestLapTimeMediaReset {
            get {
                return ResourceManager.GetString("BestLapTimeMediaReset", resourceCulture);
            }
        }
        
        public static string BestLapTimeMediaResetToolTip {
            get {
                return ResourceManager.GetString("BestLapTimeMediaResetToolTip", resourceCulture);
            }
        }
        
        public static string BestLapTimeToolTip {
            get {
                return ResourceManager.GetString("BestLapTimeToolTip", resourceCulture);
            }
        }
        
        public static string BestLapToolTip {
            get {
                return ResourceManager.GetString("BestLapToolTip", resourceCulture);
            }
        }
        
        public static string BestTimeTaken {
            get {
                return ResourceManager.GetString("BestTimeTaken", resourceCulture);
            }
        }
        
        public static string Between {
            get {
                return ResourceManager.GetString("Between", resourceCulture);
            }
        }
        
        public static string Blank {
            get {
                return ResourceManager.GetString("Blank", resourceCulture);
            }
        }
        
        public static string Bluetooth {
            get {
                return ResourceManager.GetString("Bluetooth", resourceCulture);
            }
        }
        
        public static string BluetoothButtonTip {
            get {
                return ResourceManager.GetString("BluetoothButtonTip", resourceCulture);
            }
        }
        
        public static string BluetoothButtonTip1 {
            get {
                return ResourceManager.GetString("BluetoothButtonTip1", resourceCulture);
            }
        }
        
        public static string BlueToothButtonUri {
            get {
                return ResourceManager.GetString("BlueToothButtonUri", resourceCulture);
            }
        }
        
        public static string BluetoothObd {
            get {
                return ResourceManager.GetString("BluetoothObd", resourceCulture);
            }
        }
        
        public static string Bold {
            get {
                return ResourceManager.GetString("Bold", resourceCulture);
            }
        }
        
        public static string Border {
            get {
                return ResourceManager.GetString("Border", resourceCulture);
            }
        }
        
        public static string BorderThickness {
            get {
                return ResourceManager.GetString("BorderThickness", resourceCulture);
            }
        }
        
        public static string Bottom {
            get {
                return ResourceManager.GetString("Bottom", resourceCulture);
            }
        }
        
        public static string BottomLeft {
            get {
                return ResourceManager.GetString("BottomLeft", resourceCulture);
            }
        }
        
        public static string BottomRight {
            get {
                return ResourceManager.GetString("BottomRight", resourceCulture);
            }
        }
        
        public static string BottomToTop {
            get {
                return ResourceManager.GetString("BottomToTop", resourceCulture);
            }
        }
        
        public static string BringForward {
            get {
                return ResourceManager.GetString("BringForward", resourceCulture);
            }
        }
        
        public static string BringToFront {
            get {
                return ResourceManager.GetString("BringToFront", resourceCulture);
            }
        }
        
        public static string ButtonEnabled {
            get {
                return ResourceManager.GetString("ButtonEnabled", resourceCulture);
            }
        }
        
        public static string Camera {
            get {
                return ResourceManager.GetString("Camera", resourceCulture);
            }
        }
        
        public static string Camera1 {
            get {
                return ResourceManager.GetString("Camera1", resourceCulture);
            }
        }
        
        public static string Camera2 {
            get {
                return ResourceManager.GetString("Camera2", resourceCulture);
            }
        }
        
        public static string CameraLocations {
            get {
                return ResourceManager.GetString("CameraLocations", resourceCulture);
            }
        }
        
        public static string CameraMode {
            get {
                return ResourceManager.GetString("CameraMode", resourceCulture);
            }
        }
        
        public static string CameraSettings {
            get {
                return ResourceManager.GetString("CameraSettings", resourceCulture);
            }
        }
        
        public static string CAN {
            get {
                return ResourceManager.GetString("CAN", resourceCulture);
            }
        }
        
        public static string CAN1 {
            get {
                return ResourceManager.GetString("CAN1", resourceCulture);
            }
        }
        
        public static string CanAcknowledgeWarning {
            get {
                return ResourceManager.GetString("CanAcknowledgeWarning", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CanChannelList {
            get {
                return ResourceManager.GetString("CanChannelList", resourceCulture);
            }
        }
        
        public static string CanConnectionInformation {
            get {
                return ResourceManager.GetString("CanConnectionInformation", resourceCulture);
            }
        }
        
        public static string CanDatabase {
            get {
                return ResourceManager.GetString("CanDatabase", resourceCulture);
            }
        }
        
        public static string CanDataSources {
            get {
                return ResourceManager.GetString("CanDataSources", resourceCulture);
            }
        }
        
        public static string CanFileName {
            get {
                return ResourceManager.GetString("CanFileName", resourceCulture);
            }
        }
        
        public static string CanSignalError {
            get {
                return ResourceManager.GetString("CanSignalError", resourceCulture);
            }
        }
        
        public static string CanSignalHasChangedContinueWithoutSaving {
            get {
                return ResourceManager.GetString("CanSignalHasChangedContinueWithoutSaving", resourceCulture);
            }
        }
        
        public static string CapacityBytes {
            get {
                return ResourceManager.GetString("CapacityBytes", resourceCulture);
            }
        }
        
        public static string CapacitykB {
            get {
                return ResourceManager.GetString("CapacitykB", resourceCulture);
            }
        }
        
        public static string CaptureRate {
            get {
                return ResourceManager.GetString("CaptureRate", resourceCulture);
            }
        }
        
        public static string Carousel {
            get {
                return ResourceManager.GetString("Carousel", resourceCulture);
            }
        }
        
        public static string Centre {
            get {
                return ResourceManager.GetString("Centre", resourceCulture);
            }
        }
        
        public static string ChangeNowQuery {
            get {
                return ResourceManager.GetString("ChangeNowQuery", resourceCulture);
            }
        }
        
        public static string Channel {
            get {
                return ResourceManager.GetString("Channel", resourceCulture);
            }
        }
        
        public static string ChannelName {
            get {
                return ResourceManager.GetString("ChannelName", resourceCulture);
            }
        }
        
        public static string Channels {
            get {
                return ResourceManager.GetString("Channels", resourceCulture);
            }
        }
        
        public static string ChannelSetting {
            get {
                return ResourceManager.GetString("ChannelSetting", resourceCulture);
            }
        }
        
        public static string ChannelSettings {
            get {
                return ResourceManager.GetString("ChannelSettings", resourceCulture);
            }
        }
        
        public static string CheckingForUpdates {
            get {
                return ResourceManager.GetString("CheckingForUpdates", resourceCulture);
            }
        }
        
        public static string Circuit {
            get {
                return ResourceManager.GetString("Circuit", resourceCulture);
            }
        }
        
        public static string CircuitDatabase {
            get {
                return ResourceManager.GetString("CircuitDatabase", resourceCulture);
            }
        }
        
        public static string CircuitFilesFilter {
            get {
                return ResourceManager.GetString("CircuitFilesFilter", resourceCulture);
            }
        }
        
        public static string CircuitInformationNotSet {
            get {
                return ResourceManager.GetString("CircuitInformationNotSet", resourceCulture);
            }
        }
        
        public static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }
        
        public static string ClearAll {
            get {
                return ResourceManager.GetString("ClearAll", resourceCulture);
            }
        }
        
        public static string ClearPreviewImage {
            get {
                return ResourceManager.GetString("ClearPreviewImage", resourceCulture);
            }
        }
        
        public static string ClearRegion {
            get {
                return ResourceManager.GetString("ClearRegion", resourceCulture);
            }
        }
        
        public static string ClearRegions {
            get {
                return ResourceManager.GetString("ClearRegions", resourceCulture);
            }
        }
        
        public static string ClickOnNewToCreateMathsChannel {
            get {
                return ResourceManager.GetString("ClickOnNewToCreateMathsChannel", resourceCulture);
            }
        }
        
        public static string Clockwise {
            get {
                return ResourceManager.GetString("Clockwise", resourceCulture);
            }
        }
        
        public static string Colour {
            get {
                return ResourceManager.GetString("Colour", resourceCulture);
            }
        }
        
        public static string ComboG {
            get {
                return ResourceManager.GetString("ComboG", resourceCulture);
            }
        }
        
        public static string CompletedLaps {
            get {
                return ResourceManager.GetString("CompletedLaps", resourceCulture);
            }
        }
        
        public static string CompletedLapsToolTip {
            get {
                return ResourceManager.GetString("CompletedLapsToolTip", resourceCulture);
            }
        }
        
        public static string CompressingFiles {
            get {
                return ResourceManager.GetString("CompressingFiles", resourceCulture);
            }
        }
        
        public static string Condition {
            get {
                return ResourceManager.GetString("Condition", resourceCulture);
            }
        }
        
        public static string Confirmation {
            get {
                return ResourceManager.GetString("Confirmation", resourceCulture);
            }
        }
        
        public static string Continuous {
            get {
                return ResourceManager.GetString("Continuous", resourceCulture);
            }
        }
        
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        public static string Country {
            get {
                return ResourceManager.GetString("Country", resourceCulture);
            }
        }
        
        public static string CreateBackupIfFileExists {
            get {
                return ResourceManager.GetString("CreateBackupIfFileExists", resourceCulture);
            }
        }
        
        public static string CreateNew {
            get {
                return ResourceManager.GetString("CreateNew", resourceCulture);
            }
        }
        
        public static string CropImage {
            get {
                return ResourceManager.GetString("CropImage", resourceCulture);
            }
        }
        
        public static string CropImageHelp {
            get {
                return ResourceManager.GetString("CropImageHelp", resourceCulture);
            }
        }
        
        public static string CurrentLap {
            get {
                return ResourceManager.GetString("CurrentLap", resourceCulture);
            }
        }
        
        public static string CurrentLapMediaReset {
            get {
                return ResourceManager.GetString("CurrentLapMediaReset", resourceCulture);
            }
        }
        
        public static string CurrentLapMediaResetToolTip {
            get {
                return ResourceManager.GetString("CurrentLapMediaResetToolTip", resourceCulture);
            }
        }
        
        public static string CurrentLapTime {
            get {
                return ResourceManager.GetString("CurrentLapTime", resourceCulture);
            }
        }
        
        public static string CurrentLapTimeToolTip {
            get {
                return ResourceManager.GetString("CurrentLapTimeToolTip", resourceCulture);
            }
        }
        
        public static string CurrentLapToolTip {
            get {
                return ResourceManager.GetString("CurrentLapToolTip", resourceCulture);
            }
        }
        
        public static string CurrentSceneName {
            get {
                return ResourceManager.GetString("CurrentSceneName", resourceCulture);
            }
        }
        
        public static string CurrentSplit {
            get {
                return ResourceManager.GetString("CurrentSplit", resourceCulture);
            }
        }
        
        public static string CurrentSplitBestSplitTime {
            get {
                return ResourceManager.GetString("CurrentSplitBestSplitTime", resourceCulture);
            }
        }
        
        public static string CurrentSplitLastSplitTime {
            get {
                return ResourceManager.GetString("CurrentSplitLastSplitTime", resourceCulture);
            }
        }
        
        public static string CurrentSplitTime {
            get {
                return ResourceManager.GetString("CurrentSplitTime", resourceCulture);
            }
        }
        
        public static string CurrentSplitTimeToolTip {
            get {
                return ResourceManager.GetString("CurrentSplitTimeToolTip", resourceCulture);
            }
        }
        
        public static string CurrentSplitToolTip {
            get {
                return ResourceManager.GetString("CurrentSplitToolTip", resourceCulture);
            }
        }
        
        public static string CurrentTrackName {
            get {
                return ResourceManager.GetString("CurrentTrackName", resourceCulture);
            }
        }
        
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        
        public static string Cylinders {
            get {
                return ResourceManager.GetString("Cylinders", resourceCulture);
            }
        }
        
        public static string Database {
            get {
                return ResourceManager.GetString("Database", resourceCulture);
            }
        }
        
        public static string DataType {
            get {
                return ResourceManager.GetString("DataType", resourceCulture);
            }
        }
        
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        public static string Date1 {
            get {
                return ResourceManager.GetString("Date1", resourceCulture);
            }
        }
        
        public static string DaylightSaving {
            get {
                return ResourceManager.GetString("DaylightSaving", resourceCulture);
            }
        }
        
        public static string DayOfMonth {
            get {
                return ResourceManager.GetString("DayOfMonth", resourceCulture);
            }
        }
        
        public static string ddmmyy {
            get {
                return ResourceManager.GetString("ddmmyy", resourceCulture);
            }
        }
        
        public static string ddmmyyyy {
            get {
                return ResourceManager.GetString("ddmmyyyy", resourceCulture);
            }
        }
        
        public static string DecimalPlaces {
            get {
                return ResourceManager.GetString("DecimalPlaces", resourceCulture);
            }
        }
        
        public static string DecompressingFiles {
            get {
                return ResourceManager.GetString("DecompressingFiles", resourceCulture);
            }
        }
        
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        public static string Deg {
            get {
                return ResourceManager.GetString("Deg", resourceCulture);
            }
        }
        
        public static string DegHem {
            get {
                return ResourceManager.GetString("DegHem", resourceCulture);
            }
        }
        
        public static string DegMin {
            get {
                return ResourceManager.GetString("DegMin", resourceCulture);
            }
        }
        
        public static string DegMinHem {
            get {
                return ResourceManager.GetString("DegMinHem", resourceCulture);
            }
        }
        
        public static string DegMinSec {
            get {
                return ResourceManager.GetString("DegMinSec", resourceCulture);
            }
        }
        
        public static string DegMinSecHem {
            get {
                return ResourceManager.GetString("DegMinSecHem", resourceCulture);
            }
        }
        
        public static string DelayBeforeStopLoggingWhenSatsLost {
            get {
                return ResourceManager.GetString("DelayBeforeStopLoggingWhenSatsLost", resourceCulture);
            }
        }
        
        public static string DelaySeconds {
            get {
                return ResourceManager.GetString("DelaySeconds", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string DeleteChannel {
            get {
                return ResourceManager.GetString("DeleteChannel", resourceCulture);
            }
        }
        
        public static string DeleteElement {
            get {
                return ResourceManager.GetString("DeleteElement", resourceCulture);
            }
        }
        
        public static string DeleteElementType {
            get {
                return ResourceManager.GetString("DeleteElementType", resourceCulture);
            }
        }
        
        public static string DeleteEquation {
            get {
                return ResourceManager.GetString("DeleteEquation", resourceCulture);
            }
        }
        
        public static string DeleteScene {
            get {
                return ResourceManager.GetString("DeleteScene", resourceCulture);
            }
        }
        
        public static string DeltaT {
            get {
                return ResourceManager.GetString("DeltaT", resourceCulture);
            }
        }
        
        public static string DeltaV {
            get {
                return ResourceManager.GetString("DeltaV", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string DgpsMode {
            get {
                return ResourceManager.GetString("DgpsMode", resourceCulture);
            }
        }
        
        public static string DigitalIoMode {
            get {
                return ResourceManager.GetString("DigitalIoMode", resourceCulture);
            }
        }
        
        public static string Direction {
            get {
                return ResourceManager.GetString("Direction", resourceCulture);
            }
        }
        
        public static string Disable {
            get {
                return ResourceManager.GetString("Disable", resourceCulture);
            }
        }
        
        public static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }
        
        public static string DisableManualOverride {
            get {
                return ResourceManager.GetString("DisableManualOverride", resourceCulture);
            }
        }
        
        public static string Disconnect {
            get {
                return ResourceManager.GetString("Disconnect", resourceCulture);
            }
        }
        
        public static string DisplayInvalidDataAsZero {
            get {
                return ResourceManager.GetString("DisplayInvalidDataAsZero", resourceCulture);
            }
        }
        
        public static string Distance {
            get {
                return ResourceManager.GetString("Distance", resourceCulture);
            }
        }
        
        public static string DistanceSincePowerup {
            get {
                return ResourceManager.GetString("DistanceSincePowerup", resourceCulture);
            }
        }
        
        public static string DistanceSinceStationary {
            get {
                return ResourceManager.GetString("DistanceSinceStationary", resourceCulture);
            }
        }
        
        public static string DoubleClickToEditText {
            get {
                return ResourceManager.GetString("DoubleClickToEditText", resourceCulture);
            }
        }
        
        public static string DoubleClickToSelect {
            get {
                return ResourceManager.GetString("DoubleClickToSelect", resourceCulture);
            }
        }
        
        public static string DoubleClickToSetBackgroundImage {
            get {
                return ResourceManager.GetString("DoubleClickToSetBackgroundImage", resourceCulture);
            }
        }
        
        public static string DownloadPreviewImage {
            get {
                return ResourceManager.GetString("DownloadPreviewImage", resourceCulture);
            }
        }
        
        public static string Drive {
            get {
                return ResourceManager.GetString("Drive", resourceCulture);
            }
        }
        
        public static string DuplicateCanOutputIdentifier {
            get {
                return ResourceManager.GetString("DuplicateCanOutputIdentifier", resourceCulture);
            }
        }
        
        public static string DynamicPixelWarning {
            get {
                return ResourceManager.GetString("DynamicPixelWarning", resourceCulture);
            }
        }
        
        public static string East {
            get {
                return ResourceManager.GetString("East", resourceCulture);
            }
        }
        
        public static string EditSelectedChannel {
            get {
                return ResourceManager.GetString("EditSelectedChannel", resourceCulture);
            }
        }
        
        public static string EigthOfAMile {
            get {
                return ResourceManager.GetString("EigthOfAMile", resourceCulture);
            }
        }
        
        public static string EigthOfAMileOneFootRollout {
            get {
                return ResourceManager.GetString("EigthOfAMileOneFootRollout", resourceCulture);
            }
        }
        
        public static string Element {
            get {
                return ResourceManager.GetString("Element", resourceCulture);
            }
        }
        
        public static string Elevation {
            get {
                return ResourceManager.GetString("Elevation", resourceCulture);
            }
        }
        
        public static string Ellipse {
            get {
                return ResourceManager.GetString("Ellipse", resourceCulture);
            }
        }
        
        public static string EnableBarcodeScanner {
            get {
                return ResourceManager.GetString("EnableBarcodeScanner", resourceCulture);
            }
        }
        
        public static string EnableButton {
            get {
                return ResourceManager.GetString("EnableButton", resourceCulture);
            }
        }
        
        public static string EnableCamera1 {
            get {
                return ResourceManager.GetString("EnableCamera1", resourceCulture);
            }
        }
        
        public static string EnableCamera2 {
            get {
                return ResourceManager.GetString("EnableCamera2", resourceCulture);
            }
        }
        
        public static string Enabled {
            get {
                return ResourceManager.GetString("Enabled", resourceCulture);
            }
        }
        
        public static string EnableHeartRateMonitor {
            get {
                return ResourceManager.GetString("EnableHeartRateMonitor", resourceCulture);
            }
        }
        
        public static string EnableLineLevel {
            get {
                return ResourceManager.GetString("EnableLineLevel", resourceCulture);
            }
        }
        
        public static string EnableLineLevelLeft {
            get {
                return ResourceManager.GetString("EnableLineLevelLeft", resourceCulture);
            }
        }
        
        public static string EnableLineLevelRight {
            get {
                return ResourceManager.GetString("EnableLineLevelRight", resourceCulture);
            }
        }
        
        public static string EnableNow {
            get {
                return ResourceManager.GetString("EnableNow", resourceCulture);
            }
        }
        
        public static string EndOfTest {
            get {
                return ResourceManager.GetString("EndOfTest", resourceCulture);
            }
        }
        
        public static string EndType {
            get {
                return ResourceManager.GetString("EndType", resourceCulture);
            }
        }
        
        public static string EnergyUsedJoules {
            get {
                return ResourceManager.GetString("EnergyUsedJoules", resourceCulture);
            }
        }
        
        public static string EngineCoolantTemp {
            get {
                return ResourceManager.GetString("EngineCoolantTemp", resourceCulture);
            }
        }
        
        public static string EngineLoad {
            get {
                return ResourceManager.GetString("EngineLoad", resourceCulture);
            }
        }
        
        public static string EngineOilTemperature {
            get {
                return ResourceManager.GetString("EngineOilTemperature", resourceCulture);
            }
        }
        
        public static string EngineRpm {
            get {
                return ResourceManager.GetString("EngineRpm", resourceCulture);
            }
        }
        
        public static string EngineSpeed {
            get {
                return ResourceManager.GetString("EngineSpeed", resourceCulture);
            }
        }
        
        public static string EnterFileName {
            get {
                return ResourceManager.GetString("EnterFileName", resourceCulture);
            }
        }
        
        public static string Equal {
            get {
                return ResourceManager.GetString("Equal", resourceCulture);
            }
        }
        
        public static string Equation {
            get {
                return ResourceManager.GetString("Equation", resourceCulture);
            }
        }
        
        public static string EquationEditor {
            get {
                return ResourceManager.GetString("EquationEditor", resourceCulture);
            }
        }
        
        public static string ErrorOccuredReadingFile {
            get {
                return ResourceManager.GetString("ErrorOccuredReadingFile", resourceCulture);
            }
        }
        
        public static string ErrorOccurredLoadingElement {
            get {
                return ResourceManager.GetString("ErrorOccurredLoadingElement", resourceCulture);
            }
        }
        
        public static string ErrorOccurredLoadingScene {
            get {
                return ResourceManager.GetString("ErrorOccurredLoadingScene", resourceCulture);
            }
        }
        
        public static string ErrorReadingCircuitDatabase {
            get {
                return ResourceManager.GetString("ErrorReadingCircuitDatabase", resourceCulture);
            }
        }
        
        public static string EventMarker {
            get {
                return ResourceManager.GetString("EventMarker", resourceCulture);
            }
        }
        
        public static string Exposure {
            get {
                return ResourceManager.GetString("Exposure", resourceCulture);
            }
        }
        
        public static string Exposure_CentreWeighted {
            get {
                return ResourceManager.GetString("Exposure_CentreWeighted", resourceCulture);
            }
        }
        
        public static string Exposure_Matrix {
            get {
                return ResourceManager.GetString("Exposure_Matrix", resourceCulture);
            }
        }
        
        public static string Exposure_Spot {
            get {
                return ResourceManager.GetString("Exposure_Spot", resourceCulture);
            }
        }
        
        public static string FiaCan {
            get {
                return ResourceManager.GetString("FiaCan", resourceCulture);
            }
        }
        
        public static string FieldOfView_Medium {
            get {
                return ResourceManager.GetString("FieldOfView_Medium", resourceCulture);
            }
        }
        
        public static string FieldOfView_Narrow {
            get {
                return ResourceManager.GetString("FieldOfView_Narrow", resourceCulture);
            }
        }
        
        public static string FieldOfView_Wide {
            get {
                return ResourceManager.GetString("FieldOfView_Wide", resourceCulture);
            }
        }
        
        public static string Fifteen {
            get {
                return ResourceManager.GetString("Fifteen", resourceCulture);
            }
        }
        
        public static string Fifty {
            get {
                return ResourceManager.GetString("Fifty", resourceCulture);
            }
        }
        
        public static string FiftyPercent {
            get {
                return ResourceManager.GetString("FiftyPercent", resourceCulture);
            }
        }
        
        public static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }
        
        public static string FileName {
            get {
                return ResourceManager.GetString("FileName", resourceCulture);
            }
        }
        
        public static string FileNameCannotContainFollowingCharacters {
            get {
                return ResourceManager.GetString("FileNameCannotContainFollowingCharacters", resourceCulture);
            }
        }
        
        public static string FileNameCannotContainFollowingCharacters1 {
            get {
                return ResourceManager.GetString("FileNameCannotContainFollowingCharacters1", resourceCulture);
            }
        }
        
        public static string FileNameOfVideoAndDataFiles {
            get {
                return ResourceManager.GetString("FileNameOfVideoAndDataFiles", resourceCulture);
            }
        }
        
        public static string FileNamePreFix {
            get {
                return ResourceManager.GetString("FileNamePreFix", resourceCulture);
            }
        }
        
        public static string FileNameSettings {
            get {
                return ResourceManager.GetString("FileNameSettings", resourceCulture);
            }
        }
        
        public static string FileNaming {
            get {
                return ResourceManager.GetString("FileNaming", resourceCulture);
            }
        }
        
        public static string FillDirection {
            get {
                return ResourceManager.GetString("FillDirection", resourceCulture);
            }
        }
        
        public static string Filled {
            get {
                return ResourceManager.GetString("Filled", resourceCulture);
            }
        }
        
        public static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        public static string FinishLap {
            get {
                return ResourceManager.GetString("FinishLap", resourceCulture);
            }
        }
        
        public static string FinishSplit {
            get {
                return ResourceManager.GetString("FinishSplit", resourceCulture);
            }
        }
        
        public static string FirmwareDateTime {
            get {
                return ResourceManager.GetString("FirmwareDateTime", resourceCulture);
            }
        }
        
        public static string FirmwareVersion {
            get {
                return ResourceManager.GetString("FirmwareVersion", resourceCulture);
            }
        }
        
        public static string FitToScreen {
            get {
                return ResourceManager.GetString("FitToScreen", resourceCulture);
            }
        }
        
        public static string Five {
            get {
                return ResourceManager.GetString("Five", resourceCulture);
            }
        }
        
        public static string FiveHundredKBit {
            get {
                return ResourceManager.GetString("FiveHundredKBit", resourceCulture);
            }
        }
        
        public static string FiveHundredPercent {
            get {
                return ResourceManager.GetString("FiveHundredPercent", resourceCulture);
            }
        }
        
        public static string Flags {
            get {
                return ResourceManager.GetString("Flags", resourceCulture);
            }
        }
        
        public static string FlipImageHorizontally {
            get {
                return ResourceManager.GetString("FlipImageHorizontally", resourceCulture);
            }
        }
        
        public static string FlipImageVertically {
            get {
                return ResourceManager.GetString("FlipImageVertically", resourceCulture);
            }
        }
        
        public static string FloatingCamera {
            get {
                return ResourceManager.GetString("FloatingCamera", resourceCulture);
            }
        }
        
        public static string Font {
            get {
                return ResourceManager.GetString("Font", resourceCulture);
            }
        }
        
        public static string FontPickerPreviewText {
            get {
                return ResourceManager.GetString("FontPickerPreviewText", resourceCulture);
            }
        }
        
        public static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        public static string Forty {
            get {
                return ResourceManager.GetString("Forty", resourceCulture);
            }
        }
        
        public static string FortyCm {
            get {
                return ResourceManager.GetString("FortyCm", resourceCulture);
            }
        }
        
        public static string FortyPercent {
            get {
                return ResourceManager.GetString("FortyPercent", resourceCulture);
            }
        }
        
        public static string FourHundredPercent {
            get {
                return ResourceManager.GetString("FourHundredPercent", resourceCulture);
            }
        }
        
        public static string FpgaFirmware {
            get {
                return ResourceManager.GetString("FpgaFirmware", resourceCulture);
            }
        }
        
        public static string FpgaHardware {
            get {
                return ResourceManager.GetString("FpgaHardware", resourceCulture);
            }
        }
        
        public static string FreeSpaceBytes {
            get {
                return ResourceManager.GetString("FreeSpaceBytes", resourceCulture);
            }
        }
        
        public static string FreeSpacekB {
            get {
                return ResourceManager.GetString("FreeSpacekB", resourceCulture);
            }
        }
        
        public static string FreeSpacePercent {
            get {
                return ResourceManager.GetString("FreeSpacePercent", resourceCulture);
            }
        }
        
        public static string FrequencyInputModule {
            get {
                return ResourceManager.GetString("FrequencyInputModule", resourceCulture);
            }
        }
        
        public static string FuelLevel {
            get {
                return ResourceManager.GetString("FuelLevel", resourceCulture);
            }
        }
        
        public static string FuelPressure {
            get {
                return ResourceManager.GetString("FuelPressure", resourceCulture);
            }
        }
        
        public static string Function {
            get {
                return ResourceManager.GetString("Function", resourceCulture);
            }
        }
        
        public static string FunctionsList {
            get {
                return ResourceManager.GetString("FunctionsList", resourceCulture);
            }
        }
        
        public static string Gain {
            get {
                return ResourceManager.GetString("Gain", resourceCulture);
            }
        }
        
        public static string Gates {
            get {
                return ResourceManager.GetString("Gates", resourceCulture);
            }
        }
        
        public static string GateWidthMetres {
            get {
                return ResourceManager.GetString("GateWidthMetres", resourceCulture);
            }
        }
        
        public static string Gauge {
            get {
                return ResourceManager.GetString("Gauge", resourceCulture);
            }
        }
        
        public static string GBall {
            get {
                return ResourceManager.GetString("GBall", resourceCulture);
            }
        }
        
        public static string GBall1 {
            get {
                return ResourceManager.GetString("GBall1", resourceCulture);
            }
        }
        
        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        public static string GeneralSettingBluetoothHeader {
            get {
                return ResourceManager.GetString("GeneralSettingBluetoothHeader", resourceCulture);
            }
        }
        
        public static string GeneralSettingGeoFencingHeader {
            get {
                return ResourceManager.GetString("GeneralSettingGeoFencingHeader", resourceCulture);
            }
        }
        
        public static string GeneralSettingLoggingHeader {
            get {
                return ResourceManager.GetString("GeneralSettingLoggingHeader", resourceCulture);
            }
        }
        
        public static string GeneralSettingSerialHeader {
            get {
                return ResourceManager.GetString("GeneralSettingSerialHeader", resourceCulture);
            }
        }
        
        public static string GeneralSettingSmoothingHeader {
            get {
                return ResourceManager.GetString("GeneralSettingSmoothingHeader", resourceCulture);
            }
        }
        
        public static string GeneralSettingStaticTargetHeader {
            get {
                return ResourceManager.GetString("GeneralSettingStaticTargetHeader", resourceCulture);
            }
        }
        
        public static string GeneralSettingVBoxControllerHeader {
            get {
                return ResourceManager.GetString("GeneralSettingVBoxControllerHeader", resourceCulture);
            }
        }
        
        public static string GeneralSettingVideoHeader {
            get {
                return ResourceManager.GetString("GeneralSettingVideoHeader", resourceCulture);
            }
        }
        
        public static string GeneratingThumbnailImage {
            get {
                return ResourceManager.GetString("GeneratingThumbnailImage", resourceCulture);
            }
        }
        
        public static string GeoFencing {
            get {
                return ResourceManager.GetString("GeoFencing", resourceCulture);
            }
        }
        
        public static string GeoFencingPeriod {
            get {
                return ResourceManager.GetString("GeoFencingPeriod", resourceCulture);
            }
        }
        
        public static string GeoFencingRegionStatus {
            get {
                return ResourceManager.GetString("GeoFencingRegionStatus", resourceCulture);
            }
        }
        
        public static string GeoFencingTimestamp {
            get {
                return ResourceManager.GetString("GeoFencingTimestamp", resourceCulture);
            }
        }
        
        public static string GigaBytes {
            get {
                return ResourceManager.GetString("GigaBytes", resourceCulture);
            }
        }
        
        public static string GNSS {
            get {
                return ResourceManager.GetString("GNSS", resourceCulture);
            }
        }
        
        public static string GnssDataSources {
            get {
                return ResourceManager.GetString("GnssDataSources", resourceCulture);
            }
        }
        
        public static string GnssFirmware {
            get {
                return ResourceManager.GetString("GnssFirmware", resourceCulture);
            }
        }
        
        public static string GnssHardware {
            get {
                return ResourceManager.GetString("GnssHardware", resourceCulture);
            }
        }
        
        public static string GpsToUtcOffset {
            get {
                return ResourceManager.GetString("GpsToUtcOffset", resourceCulture);
            }
        }
        
        public static string GramsPerSec {
            get {
                return ResourceManager.GetString("GramsPerSec", resourceCulture);
            }
        }
        
        public static string GramsPerSec1 {
            get {
                return ResourceManager.GetString("GramsPerSec1", resourceCulture);
            }
        }
        
        public static string Graph {
            get {
                return ResourceManager.GetString("Graph", resourceCulture);
            }
        }
        
        public static string GreaterThan {
            get {
                return ResourceManager.GetString("GreaterThan", resourceCulture);
            }
        }
        
        public static string GreaterThanOrEqual {
            get {
                return ResourceManager.GetString("GreaterThanOrEqual", resourceCulture);
            }
        }
        
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        public static string Group1 {
            get {
                return ResourceManager.GetString("Group1", resourceCulture);
            }
        }
        
        public static string GroupElement {
            get {
                return ResourceManager.GetString("GroupElement", resourceCulture);
            }
        }
        
        public static string Hd1280x720 {
            get {
                return ResourceManager.GetString("Hd1280x720", resourceCulture);
            }
        }
        
        public static string Hd1280x7201 {
            get {
                return ResourceManager.GetString("Hd1280x7201", resourceCulture);
            }
        }
        
        public static string Hd1920x1080 {
            get {
                return ResourceManager.GetString("Hd1920x1080", resourceCulture);
            }
        }
        
        public static string Hd1920x10801 {
            get {
                return ResourceManager.GetString("Hd1920x10801", resourceCulture);
            }
        }
        
        public static string HdLite {
            get {
                return ResourceManager.GetString("HdLite", resourceCulture);
            }
        }
        
        public static string HdmiOnlyAvailableAtThirtyFramesPerSecond {
            get {
                return ResourceManager.GetString("HdmiOnlyAvailableAtThirtyFramesPerSecond", resourceCulture);
            }
        }
        
        public static string Heading {
            get {
                return ResourceManager.GetString("Heading", resourceCulture);
            }
        }
        
        public static string HeadingAccuracyEstimate {
            get {
                return ResourceManager.GetString("HeadingAccuracyEstimate", resourceCulture);
            }
        }
        
        public static string HeadingLockSpeedKmh {
            get {
                return ResourceManager.GetString("HeadingLockSpeedKmh", resourceCulture);
            }
        }
        
        public static string HeartRate {
            get {
                return ResourceManager.GetString("HeartRate", resourceCulture);
            }
        }
        
        public static string HeartRateMonitor {
            get {
                return ResourceManager.GetString("HeartRateMonitor", resourceCulture);
            }
        }
        
        public static string HeartRateMonitor1 {
            get {
                return ResourceManager.GetString("HeartRateMonitor1", resourceCulture);
            }
        }
        
        public static string HeartRateMonitorEnabled {
            get {
                return ResourceManager.GetString("HeartRateMonitorEnabled", resourceCulture);
            }
        }
        
        public static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string hhmm {
            get {
                return ResourceManager.GetString("hhmm", resourceCulture);
            }
        }
        
        public static string hhmmss {
            get {
                return ResourceManager.GetString("hhmmss", resourceCulture);
            }
        }
        
        public static string High {
            get {
                return ResourceManager.GetString("High", resourceCulture);
            }
        }
        
        public static string HorizontalPositionAccuracyEstimate {
            get {
                return ResourceManager.GetString("HorizontalPositionAccuracyEstimate", resourceCulture);
            }
        }
        
        public static string HourMinute {
            get {
                return ResourceManager.GetString("HourMinute", resourceCulture);
            }
        }
        
        public static string HourMinuteSecond {
            get {
                return ResourceManager.GetString("HourMinuteSecond", resourceCulture);
            }
        }
        
        public static string IgnoreFinishLineCount {
            get {
                return ResourceManager.GetString("IgnoreFinishLineCount", resourceCulture);
            }
        }
        
        public static string IgnoreStartLineCount {
            get {
                return ResourceManager.GetString("IgnoreStartLineCount", resourceCulture);
            }
        }
        
        public static string Image {
            get {
                return ResourceManager.GetString("Image", resourceCulture);
            }
        }
        
        public static string ImageExceedsMaximumSize {
            get {
                return ResourceManager.GetString("ImageExceedsMaximumSize", resourceCulture);
            }
        }
        
        public static string ImageFilesFilter {
            get {
                return ResourceManager.GetString("ImageFilesFilter", resourceCulture);
            }
        }
        
        public static string ImageTooSmall {
            get {
                return ResourceManager.GetString("ImageTooSmall", resourceCulture);
            }
        }
        
        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        public static string IncludeSerialNumber {
            get {
                return ResourceManager.GetString("IncludeSerialNumber", resourceCulture);
            }
        }
        
        public static string IncludeSerialNumberInFileName {
            get {
                return ResourceManager.GetString("IncludeSerialNumberInFileName", resourceCulture);
            }
        }
        
        public static string IncludeTimeStamp {
            get {
                return ResourceManager.GetString("IncludeTimeStamp", resourceCulture);
            }
        }
        
        public static string IncludeTimeStampInFileName {
            get {
                return ResourceManager.GetString("IncludeTimeStampInFileName", resourceCulture);
            }
        }
        
        public static string IncreaseDirection {
            get {
                return ResourceManager.GetString("IncreaseDirection", resourceCulture);
            }
        }
        
        public static string InertialMeasurementModule {
            get {
                return ResourceManager.GetString("InertialMeasurementModule", resourceCulture);
            }
        }
        
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        public static string InsertMedia {
            get {
                return ResourceManager.GetString("InsertMedia", resourceCulture);
            }
        }
        
        public static string IntakeAirTemperature {
            get {
                return ResourceManager.GetString("IntakeAirTemperature", resourceCulture);
            }
        }
        
        public static string IntakeManifoldPressure {
            get {
                return ResourceManager.GetString("IntakeManifoldPressure", resourceCulture);
            }
        }
        
        public static string IntegerPlaces {
            get {
                return ResourceManager.GetString("IntegerPlaces", resourceCulture);
            }
        }
        
        public static string IsEnabled {
            get {
                return ResourceManager.GetString("IsEnabled", resourceCulture);
            }
        }
        
        public static string IsFilled {
            get {
                return ResourceManager.GetString("IsFilled", resourceCulture);
            }
        }
        
        public static string Italic {
            get {
                return ResourceManager.GetString("Italic", resourceCulture);
            }
        }
        
        public static string Label {
            get {
                return ResourceManager.GetString("Label", resourceCulture);
            }
        }
        
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        public static string LapDistance {
            get {
                return ResourceManager.GetString("LapDistance", resourceCulture);
            }
        }
        
        public static string LapTiming {
            get {
                return ResourceManager.GetString("LapTiming", resourceCulture);
            }
        }
        
        public static string LastLapTime {
            get {
                return ResourceManager.GetString("LastLapTime", resourceCulture);
            }
        }
        
        public static string LastLapTimeToolTip {
            get {
                return ResourceManager.GetString("LastLapTimeToolTip", resourceCulture);
            }
        }
        
        public static string LastSplitAverageSpeed {
            get {
                return ResourceManager.GetString("LastSplitAverageSpeed", resourceCulture);
            }
        }
        
        public static string LastSplitBestSplitTime {
            get {
                return ResourceManager.GetString("LastSplitBestSplitTime", resourceCulture);
            }
        }
        
        public static string LastSplitLastSplitTime {
            get {
                return ResourceManager.GetString("LastSplitLastSplitTime", resourceCulture);
            }
        }
        
        public static string LastSplitMaximumSpeed {
            get {
                return ResourceManager.GetString("LastSplitMaximumSpeed", resourceCulture);
            }
        }
        
        public static string LastSplitMinimumSpeed {
            get {
                return ResourceManager.GetString("LastSplitMinimumSpeed", resourceCulture);
            }
        }
        
        public static string LateralAccel {
            get {
                return ResourceManager.GetString("LateralAccel", resourceCulture);
            }
        }
        
        public static string LateralAcceleration {
            get {
                return ResourceManager.GetString("LateralAcceleration", resourceCulture);
            }
        }
        
        public static string Latitude {
            get {
                return ResourceManager.GetString("Latitude", resourceCulture);
            }
        }
        
        public static string LeadingZero {
            get {
                return ResourceManager.GetString("LeadingZero", resourceCulture);
            }
        }
        
        public static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        
        public static string LeftMouseButton {
            get {
                return ResourceManager.GetString("LeftMouseButton", resourceCulture);
            }
        }
        
        public static string LeftToRight {
            get {
                return ResourceManager.GetString("LeftToRight", resourceCulture);
            }
        }
        
        public static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }
        
        public static string LengthOfVideoStoredInMemory {
            get {
                return ResourceManager.GetString("LengthOfVideoStoredInMemory", resourceCulture);
            }
        }
        
        public static string LessThan {
            get {
                return ResourceManager.GetString("LessThan", resourceCulture);
            }
        }
        
        public static string LessThanOrEqual {
            get {
                return ResourceManager.GetString("LessThanOrEqual", resourceCulture);
            }
        }
        
        public static string Library {
            get {
                return ResourceManager.GetString("Library", resourceCulture);
            }
        }
        
        public static string LidarSource {
            get {
                return ResourceManager.GetString("LidarSource", resourceCulture);
            }
        }
        
        public static string LidarSource1 {
            get {
                return ResourceManager.GetString("LidarSource1", resourceCulture);
            }
        }
        
        public static string Line {
            get {
                return ResourceManager.GetString("Line", resourceCulture);
            }
        }
        
        public static string LinearRange {
            get {
                return ResourceManager.GetString("LinearRange", resourceCulture);
            }
        }
        
        public static string LineLevel {
            get {
                return ResourceManager.GetString("LineLevel", resourceCulture);
            }
        }
        
        public static string LineLevelLeft {
            get {
                return ResourceManager.GetString("LineLevelLeft", resourceCulture);
            }
        }
        
        public static string LineLevelRight {
            get {
                return ResourceManager.GetString("LineLevelRight", resourceCulture);
            }
        }
        
        public static string LineLevelSettings {
            get {
                return ResourceManager.GetString("LineLevelSettings", resourceCulture);
            }
        }
        
        public static string LineLevelTip {
            get {
                return ResourceManager.GetString("LineLevelTip", resourceCulture);
            }
        }
        
        public static string LineLevelToolTip {
            get {
                return ResourceManager.GetString("LineLevelToolTip", resourceCulture);
            }
        }
        
        public static string Load {
            get {
                return ResourceManager.GetString("Load", resourceCulture);
            }
        }
        
        public static string LoadingFile {
            get {
                return ResourceManager.GetString("LoadingFile", resourceCulture);
            }
        }
        
        public static string LocalTime {
            get {
                return ResourceManager.GetString("LocalTime", resourceCulture);
            }
        }
        
        public static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        
        public static string Log {
            get {
                return ResourceManager.GetString("Log", resourceCulture);
            }
        }
        
        public static string LogCanCannotBeEnabledWithLidar {
            get {
                return ResourceManager.GetString("LogCanCannotBeEnabledWithLidar", resourceCulture);
            }
        }
        
        public static string Logging {
            get {
                return ResourceManager.GetString("Logging", resourceCulture);
            }
        }
        
        public static string LoggingActiveFlag {
            get {
                return ResourceManager.GetString("LoggingActiveFlag", resourceCulture);
            }
        }
        
        public static string LoggingControl {
            get {
                return ResourceManager.GetString("LoggingControl", resourceCulture);
            }
        }
        
        public static string LoggingMode {
            get {
                return ResourceManager.GetString("LoggingMode", resourceCulture);
            }
        }
        
        public static string LoggingOptions {
            get {
                return ResourceManager.GetString("LoggingOptions", resourceCulture);
            }
        }
        
        public static string LoggingSource {
            get {
                return ResourceManager.GetString("LoggingSource", resourceCulture);
            }
        }
        
        public static string LoggingStartOptions {
            get {
                return ResourceManager.GetString("LoggingStartOptions", resourceCulture);
            }
        }
        
        public static string LoggingStopOptions {
            get {
                return ResourceManager.GetString("LoggingStopOptions", resourceCulture);
            }
        }
        
        public static string LogTo {
            get {
                return ResourceManager.GetString("LogTo", resourceCulture);
            }
        }
        
        public static string LongAcc {
            get {
                return ResourceManager.GetString("LongAcc", resourceCulture);
            }
        }
        
        public static string Longitude {
            get {
                return ResourceManager.GetString("Longitude", resourceCulture);
            }
        }
        
        public static string LongitudinalAcceleration {
            get {
                return ResourceManager.GetString("LongitudinalAcceleration", resourceCulture);
            }
        }
        
        public static string Low {
            get {
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }
        
        public static string MainPcb {
            get {
                return ResourceManager.GetString("MainPcb", resourceCulture);
            }
        }
        
        public static string MaintainAspectRatio {
            get {
                return ResourceManager.GetString("MaintainAspectRatio", resourceCulture);
            }
        }
        
        public static string Manual {
            get {
                return ResourceManager.GetString("Manual", resourceCulture);
            }
        }
        
        public static string MarkButtonMode {
            get {
                return ResourceManager.GetString("MarkButtonMode", resourceCulture);
            }
        }
        
        public static string Marker {
            get {
                return ResourceManager.GetString("Marker", resourceCulture);
            }
        }
        
        public static string MassAirFlowRate {
            get {
                return ResourceManager.GetString("MassAirFlowRate", resourceCulture);
            }
        }
        
        public static string MathChannelContainsErrors {
            get {
                return ResourceManager.GetString("MathChannelContainsErrors", resourceCulture);
            }
        }
        
        public static string MathChannelHasChangedContinueWithoutSaving {
            get {
                return ResourceManager.GetString("MathChannelHasChangedContinueWithoutSaving", resourceCulture);
            }
        }
        
        public static string MathsChannel {
            get {
                return ResourceManager.GetString("MathsChannel", resourceCulture);
            }
        }
        
        public static string MathsChannelDataSources {
            get {
                return ResourceManager.GetString("MathsChannelDataSources", resourceCulture);
            }
        }
        
        public static string MathsChannelErrors {
            get {
                return ResourceManager.GetString("MathsChannelErrors", resourceCulture);
            }
        }
        
        public static string MathsChannels {
            get {
                return ResourceManager.GetString("MathsChannels", resourceCulture);
            }
        }
        
        public static string MathsChannelSetup {
            get {
                return ResourceManager.GetString("MathsChannelSetup", resourceCulture);
            }
        }
        
        public static string MaxFileSize {
            get {
                return ResourceManager.GetString("MaxFileSize", resourceCulture);
            }
        }
        
        public static string Maximum {
            get {
                return ResourceManager.GetString("Maximum", resourceCulture);
            }
        }
        
        public static string MaximumRotationAngleNotSet {
            get {
                return ResourceManager.GetString("MaximumRotationAngleNotSet", resourceCulture);
            }
        }
        
        public static string MaximunRotationMustBeDifferentToMinimum {
            get {
                return ResourceManager.GetString("MaximunRotationMustBeDifferentToMinimum", resourceCulture);
            }
        }
        
        public static string MediaAvailableFlag {
            get {
                return ResourceManager.GetString("MediaAvailableFlag", resourceCulture);
            }
        }
        
        public static string Medium {
            get {
                return ResourceManager.GetString("Medium", resourceCulture);
            }
        }
        
        public static string MicroInputModule {
            get {
                return ResourceManager.GetString("MicroInputModule", resourceCulture);
            }
        }
        
        public static string MidSpeed {
            get {
                return ResourceManager.GetString("MidSpeed", resourceCulture);
            }
        }
        
        public static string Min {
            get {
                return ResourceManager.GetString("Min", resourceCulture);
            }
        }
        
        public static string MinHem {
            get {
                return ResourceManager.GetString("MinHem", resourceCulture);
            }
        }
        
        public static string MiniInputModule {
            get {
                return ResourceManager.GetString("MiniInputModule", resourceCulture);
            }
        }
        
        public static string Minimum {
            get {
                return ResourceManager.GetString("Minimum", resourceCulture);
            }
        }
        
        public static string MinimumLogSpeed {
            get {
                return ResourceManager.GetString("MinimumLogSpeed", resourceCulture);
            }
        }
        
        public static string MinimumPosition {
            get {
                return ResourceManager.GetString("MinimumPosition", resourceCulture);
            }
        }
        
        public static string MinimumRotationAngleNotSet {
            get {
                return ResourceManager.GetString("MinimumRotationAngleNotSet", resourceCulture);
            }
        }
        
        public static string MinimumSpeed {
            get {
                return ResourceManager.GetString("MinimumSpeed", resourceCulture);
            }
        }
        
        public static string MinSec {
            get {
                return ResourceManager.GetString("MinSec", resourceCulture);
            }
        }
        
        public static string MinSecHem {
            get {
                return ResourceManager.GetString("MinSecHem", resourceCulture);
            }
        }
        
        public static string MinusNinedB {
            get {
                return ResourceManager.GetString("MinusNinedB", resourceCulture);
            }
        }
        
        public static string MinusSixdB {
            get {
                return ResourceManager.GetString("MinusSixdB", resourceCulture);
            }
        }
        
        public static string MinusThreedB {
            get {
                return ResourceManager.GetString("MinusThreedB", resourceCulture);
            }
        }
        
        public static string MinusTwelvedB {
            get {
                return ResourceManager.GetString("MinusTwelvedB", resourceCulture);
            }
        }
        
        public static string Misc {
            get {
                return ResourceManager.GetString("Misc", resourceCulture);
            }
        }
        
        public static string Mixed {
            get {
                return ResourceManager.GetString("Mixed", resourceCulture);
            }
        }
        
        public static string Mixed1 {
            get {
                return ResourceManager.GetString("Mixed1", resourceCulture);
            }
        }
        
        public static string mmddyy {
            get {
                return ResourceManager.GetString("mmddyy", resourceCulture);
            }
        }
        
        public static string mmddyyyy {
            get {
                return ResourceManager.GetString("mmddyyyy", resourceCulture);
            }
        }
        
        public static string mmss {
            get {
                return ResourceManager.GetString("mmss", resourceCulture);
            }
        }
        
        public static string Mono {
            get {
                return ResourceManager.GetString("Mono", resourceCulture);
            }
        }
        
        public static string Monospaced {
            get {
                return ResourceManager.GetString("Monospaced", resourceCulture);
            }
        }
        
        public static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }
        
        public static string MonthDay {
            get {
                return ResourceManager.GetString("MonthDay", resourceCulture);
            }
        }
        
        public static string MouseFunction {
            get {
                return ResourceManager.GetString("MouseFunction", resourceCulture);
            }
        }
        
        public static string MouseWheel {
            get {
                return ResourceManager.GetString("MouseWheel", resourceCulture);
            }
        }
        
        public static string MultiplexorSignalNotSet {
            get {
                return ResourceManager.GetString("MultiplexorSignalNotSet", resourceCulture);
            }
        }
        
        public static string MultiplexorValue {
            get {
                return ResourceManager.GetString("MultiplexorValue", resourceCulture);
            }
        }
        
        public static string MultiplexorValueNotSet {
            get {
                return ResourceManager.GetString("MultiplexorValueNotSet", resourceCulture);
            }
        }
        
        public static string MultiplexorValueNotValid {
            get {
                return ResourceManager.GetString("MultiplexorValueNotValid", resourceCulture);
            }
        }
        
        public static string Mute {
            get {
                return ResourceManager.GetString("Mute", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string Needle {
            get {
                return ResourceManager.GetString("Needle", resourceCulture);
            }
        }
        
        public static string NeedleErrors {
            get {
                return ResourceManager.GetString("NeedleErrors", resourceCulture);
            }
        }
        
        public static string New {
            get {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }
        
        public static string NinedB {
            get {
                return ResourceManager.GetString("NinedB", resourceCulture);
            }
        }
        
        public static string NinetyDegrees {
            get {
                return ResourceManager.GetString("NinetyDegrees", resourceCulture);
            }
        }
        
        public static string NoCameraNoVideo {
            get {
                return ResourceManager.GetString("NoCameraNoVideo", resourceCulture);
            }
        }
        
        public static string NoChannelsSelected {
            get {
                return ResourceManager.GetString("NoChannelsSelected", resourceCulture);
            }
        }
        
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        public static string North {
            get {
                return ResourceManager.GetString("North", resourceCulture);
            }
        }
        
        public static string NotBetween {
            get {
                return ResourceManager.GetString("NotBetween", resourceCulture);
            }
        }
        
        public static string NotConnected {
            get {
                return ResourceManager.GetString("NotConnected", resourceCulture);
            }
        }
        
        public static string NotSet {
            get {
                return ResourceManager.GetString("NotSet", resourceCulture);
            }
        }
        
        public static string NoUnitsDetected {
            get {
                return ResourceManager.GetString("NoUnitsDetected", resourceCulture);
            }
        }
        
        public static string NumberOfRotations {
            get {
                return ResourceManager.GetString("NumberOfRotations", resourceCulture);
            }
        }
        
        public static string OBD {
            get {
                return ResourceManager.GetString("OBD", resourceCulture);
            }
        }
        
        public static string ObdInputs {
            get {
                return ResourceManager.GetString("ObdInputs", resourceCulture);
            }
        }
        
        public static string ObdPriorityNote {
            get {
                return ResourceManager.GetString("ObdPriorityNote", resourceCulture);
            }
        }
        
        public static string ObdSignalHasChangedContinueWithoutSaving {
            get {
                return ResourceManager.GetString("ObdSignalHasChangedContinueWithoutSaving", resourceCulture);
            }
        }
        
        public static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        public static string OffFixedGain {
            get {
                return ResourceManager.GetString("OffFixedGain", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string Oled {
            get {
                return ResourceManager.GetString("Oled", resourceCulture);
            }
        }
        
        public static string OledOutput {
            get {
                return ResourceManager.GetString("OledOutput", resourceCulture);
            }
        }
        
        public static string OneFootRollout {
            get {
                return ResourceManager.GetString("OneFootRollout", resourceCulture);
            }
        }
        
        public static string OneHundredAndEightyDegrees {
            get {
                return ResourceManager.GetString("OneHundredAndEightyDegrees", resourceCulture);
            }
        }
        
        public static string OneHundredFiftyPercent {
            get {
                return ResourceManager.GetString("OneHundredFiftyPercent", resourceCulture);
            }
        }
        
        public static string OneHundredKBit {
            get {
                return ResourceManager.GetString("OneHundredKBit", resourceCulture);
            }
        }
        
        public static string OneHundredPercent {
            get {
                return ResourceManager.GetString("OneHundredPercent", resourceCulture);
            }
        }
        
        public static string OneHundredToZeroKmh {
            get {
                return ResourceManager.GetString("OneHundredToZeroKmh", resourceCulture);
            }
        }
        
        public static string OneHundredTwentyFiveKBit {
            get {
                return ResourceManager.GetString("OneHundredTwentyFiveKBit", resourceCulture);
            }
        }
        
        public static string OneHundredTwentyFivePercent {
            get {
                return ResourceManager.GetString("OneHundredTwentyFivePercent", resourceCulture);
            }
        }
        
        public static string OneMBit {
            get {
                return ResourceManager.GetString("OneMBit", resourceCulture);
            }
        }
        
        public static string OneThousandPercent {
            get {
                return ResourceManager.GetString("OneThousandPercent", resourceCulture);
            }
        }
        
        public static string OnlyWhenMoving {
            get {
                return ResourceManager.GetString("OnlyWhenMoving", resourceCulture);
            }
        }
        
        public static string Opacity {
            get {
                return ResourceManager.GetString("Opacity", resourceCulture);
            }
        }
        
        public static string OpenLibrary {
            get {
                return ResourceManager.GetString("OpenLibrary", resourceCulture);
            }
        }
        
        public static string Options {
            get {
                return ResourceManager.GetString("Options", resourceCulture);
            }
        }
        
        public static string Outline {
            get {
                return ResourceManager.GetString("Outline", resourceCulture);
            }
        }
        
        public static string OutlineWidth {
            get {
                return ResourceManager.GetString("OutlineWidth", resourceCulture);
            }
        }
        
        public static string Output {
            get {
                return ResourceManager.GetString("Output", resourceCulture);
            }
        }
        
        public static string OverrideAutoGateDetection {
            get {
                return ResourceManager.GetString("OverrideAutoGateDetection", resourceCulture);
            }
        }
        
        public static string PadCharacter {
            get {
                return ResourceManager.GetString("PadCharacter", resourceCulture);
            }
        }
        
        public static string Parameter {
            get {
                return ResourceManager.GetString("Parameter", resourceCulture);
            }
        }
        
        public static string ParameterNotSet {
            get {
                return ResourceManager.GetString("ParameterNotSet", resourceCulture);
            }
        }
        
        public static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }
        
        public static string PeakAcceleration {
            get {
                return ResourceManager.GetString("PeakAcceleration", resourceCulture);
            }
        }
        
        public static string Percent {
            get {
                return ResourceManager.GetString("Percent", resourceCulture);
            }
        }
        
        public static string PerformanceTests {
            get {
                return ResourceManager.GetString("PerformanceTests", resourceCulture);
            }
        }
        
        public static string PerformanceTestSetup {
            get {
                return ResourceManager.GetString("PerformanceTestSetup", resourceCulture);
            }
        }
        
        public static string PictureInPicture {
            get {
                return ResourceManager.GetString("PictureInPicture", resourceCulture);
            }
        }
        
        public static string PiP {
            get {
                return ResourceManager.GetString("PiP", resourceCulture);
            }
        }
        
        public static string BravarexCurrentLapFromSplitLine {
            get {
                return ResourceManager.GetString("BravarexCurrentLapFromSplitLine", resourceCulture);
            }
        }
        
        public static string BravarexCurrentLapFromStartFinishLine {
            get {
                return ResourceManager.GetString("BravarexCurrentLapFromStartFinishLine", resourceCulture);
            }
        }
        
        public static string PositionDilutionOfPrecision {
            get {
                return ResourceManager.GetString("PositionDilutionOfPrecision", resourceCulture);
            }
        }
        
        public static string PositionIndicator {
            get {
                return ResourceManager.GetString("PositionIndicator", resourceCulture);
            }
        }
        
        public static string PositionIndicatorNotSet {
            get {
                return ResourceManager.GetString("PositionIndicatorNotSet", resourceCulture);
            }
        }
        
        public static string PreBufferDelay {
            get {
                return ResourceManager.GetString("PreBufferDelay", resourceCulture);
            }
        }
        
        public static string PressureUnit_mBar {
            get {
                return ResourceManager.GetString("PressureUnit_mBar", resourceCulture);
            }
        }
        
        public static string PreStartBuffer {
            get {
                return ResourceManager.GetString("PreStartBuffer", resourceCulture);
            }
        }
        
        public static string Preview {
            get {
                return ResourceManager.GetString("Preview", resourceCulture);
            }
        }
        
        public static string Priority {
            get {
                return ResourceManager.GetString("Priority", resourceCulture);
            }
        }
        
        public static string Quality {
            get {
                return ResourceManager.GetString("Quality", resourceCulture);
            }
        }
        
        public static string QuarterOfAMile {
            get {
                return ResourceManager.GetString("QuarterOfAMile", resourceCulture);
            }
        }
        
        public static string QuarterOfAMileOneFootRollout {
            get {
                return ResourceManager.GetString("QuarterOfAMileOneFootRollout", resourceCulture);
            }
        }
        
        public static string MelmevoAndVci {
            get {
                return ResourceManager.GetString("MelmevoAndVci", resourceCulture);
            }
        }
        
        public static string MelmevoModule {
            get {
                return ResourceManager.GetString("MelmevoModule", resourceCulture);
            }
        }
        
        public static string MelmevoModuleSetup {
            get {
                return ResourceManager.GetString("MelmevoModuleSetup", resourceCulture);
            }
        }
        
        public static string MelmevoOutput {
            get {
                return ResourceManager.GetString("MelmevoOutput", resourceCulture);
            }
        }
        
        public static string RadiusOfTurn {
            get {
                return ResourceManager.GetString("RadiusOfTurn", resourceCulture);
            }
        }
        
        public static string Range {
            get {
                return ResourceManager.GetString("Range", resourceCulture);
            }
        }
        
        public static string RangeError {
            get {
                return ResourceManager.GetString("RangeError", resourceCulture);
            }
        }
        
        public static string RangeErrors {
            get {
                return ResourceManager.GetString("RangeErrors", resourceCulture);
            }
        }
        
        public static string RangeToTarget {
            get {
                return ResourceManager.GetString("RangeToTarget", resourceCulture);
            }
        }
        
        public static string Rate {
            get {
                return ResourceManager.GetString("Rate", resourceCulture);
            }
        }
        
        public static string RecordRate {
            get {
                return ResourceManager.GetString("RecordRate", resourceCulture);
            }
        }
        
        public static string Rectangle {
            get {
                return ResourceManager.GetString("Rectangle", resourceCulture);
            }
        }
        
        public static string ReferenceLapTime {
            get {
                return ResourceManager.GetString("ReferenceLapTime", resourceCulture);
            }
        }
        
        public static string RefreshList {
            get {
                return ResourceManager.GetString("RefreshList", resourceCulture);
            }
        }
        
        public static string CanChannelCount {
            get {
                return ResourceManager.GetString("CanChannelCount", resourceCulture);
            }
        }
        
        public static string CanChannelCountTooltip {
            get {
                return ResourceManager.GetString("CanChannelCountTooltip", resourceCulture);
            }
        }
        
        public static string CanChannelCountUnlimited {
            get {
                return ResourceManager.GetString("CanChannelCountUnlimited", resourceCulture);
            }
        }
        
        public static string Remaining {
            get {
                return ResourceManager.GetString("Remaining", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string RemoveFromLibrary {
            get {
                return ResourceManager.GetString("RemoveFromLibrary", resourceCulture);
            }
        }
        
        public static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }
        
        public static string ResetResults {
            get {
                return ResourceManager.GetString("ResetResults", resourceCulture);
            }
        }
        
        public static string ResetZoom {
            get {
                return ResourceManager.GetString("ResetZoom", resourceCulture);
            }
        }
        
        public static string Result {
            get {
                return ResourceManager.GetString("Result", resourceCulture);
            }
        }
        
        public static string ReturnToOriginalSize {
            get {
                return ResourceManager.GetString("ReturnToOriginalSize", resourceCulture);
            }
        }
        
        public static string ReturnToSceneDesigner {
            get {
                return ResourceManager.GetString("ReturnToSceneDesigner", resourceCulture);
            }
        }
        
        public static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }
        
        public static string RightToLeft {
            get {
                return ResourceManager.GetString("RightToLeft", resourceCulture);
            }
        }
        
        public static string RlModule {
            get {
                return ResourceManager.GetString("RlModule", resourceCulture);
            }
        }
        
        public static string RotateNeedle {
            get {
                return ResourceManager.GetString("RotateNeedle", resourceCulture);
            }
        }
        
        public static string Rotation {
            get {
                return ResourceManager.GetString("Rotation", resourceCulture);
            }
        }
        
        public static string RotationDirection {
            get {
                return ResourceManager.GetString("RotationDirection", resourceCulture);
            }
        }
        
        public static string Rpm {
            get {
                return ResourceManager.GetString("Rpm", resourceCulture);
            }
        }
        
        public static string Rpm1 {
            get {
                return ResourceManager.GetString("Rpm1", resourceCulture);
            }
        }
        
        public static string Satellites {
            get {
                return ResourceManager.GetString("Satellites", resourceCulture);
            }
        }
        
        public static string SatsLostDelayEnabled {
            get {
                return ResourceManager.GetString("SatsLostDelayEnabled", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SaveChanges {
            get {
                return ResourceManager.GetString("SaveChanges", resourceCulture);
            }
        }
        
        public static string SaveToSd {
            get {
                return ResourceManager.GetString("SaveToSd", resourceCulture);
            }
        }
        
        public static string SavingFile {
            get {
                return ResourceManager.GetString("SavingFile", resourceCulture);
            }
        }
        
        public static string Sbas {
            get {
                return ResourceManager.GetString("Sbas", resourceCulture);
            }
        }
        
        public static string Scale {
            get {
                return ResourceManager.GetString("Scale", resourceCulture);
            }
        }
        
        public static string Scene {
            get {
                return ResourceManager.GetString("Scene", resourceCulture);
            }
        }
        
        public static string SceneFileFilter {
            get {
                return ResourceManager.GetString("SceneFileFilter", resourceCulture);
            }
        }
        
        public static string SceneHasChangedContinueWithoutSaving {
            get {
                return ResourceManager.GetString("SceneHasChangedContinueWithoutSaving", resourceCulture);
            }
        }
        
        public static string SceneNotSaved {
            get {
                return ResourceManager.GetString("SceneNotSaved", resourceCulture);
            }
        }
        
        public static string Scroll {
            get {
                return ResourceManager.GetString("Scroll", resourceCulture);
            }
        }
        
        public static string ScrollLeftRight {
            get {
                return ResourceManager.GetString("ScrollLeftRight", resourceCulture);
            }
        }
        
        public static string ScrollUpDown {
            get {
                return ResourceManager.GetString("ScrollUpDown", resourceCulture);
            }
        }
        
        public static string SdCard {
            get {
                return ResourceManager.GetString("SdCard", resourceCulture);
            }
        }
        
        public static string SdCard1 {
            get {
                return ResourceManager.GetString("SdCard1", resourceCulture);
            }
        }
        
        public static string Seconds {
            get {
                return ResourceManager.GetString("Seconds", resourceCulture);
            }
        }
        
        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        public static string SelectBackgroundImage {
            get {
                return ResourceManager.GetString("SelectBackgroundImage", resourceCulture);
            }
        }
        
        public static string SelectChannelsToLog {
            get {
                return ResourceManager.GetString("SelectChannelsToLog", resourceCulture);
            }
        }
        
        public static string SelectChannelToViewSettings {
            get {
                return ResourceManager.GetString("SelectChannelToViewSettings", resourceCulture);
            }
        }
        
        public static string SelectedChannelIsMultiplexed {
            get {
                return ResourceManager.GetString("SelectedChannelIsMultiplexed", resourceCulture);
            }
        }
        
        public static string SelectedChannelIsMultiplexor {
            get {
                return ResourceManager.GetString("SelectedChannelIsMultiplexor", resourceCulture);
            }
        }
        
        public static string SelectedElementHasErrors {
            get {
                return ResourceManager.GetString("SelectedElementHasErrors", resourceCulture);
            }
        }
        
        public static string SelectModuleAndTickChannelsToLog {
            get {
                return ResourceManager.GetString("SelectModuleAndTickChannelsToLog", resourceCulture);
            }
        }
        
        public static string SelectNeedleImage {
            get {
                return ResourceManager.GetString("SelectNeedleImage", resourceCulture);
            }
        }
        
        public static string SelectPerformanceTestToEdit {
            get {
                return ResourceManager.GetString("SelectPerformanceTestToEdit", resourceCulture);
            }
        }
        
        public static string SelectPositionIndicatorImage {
            get {
                return ResourceManager.GetString("SelectPositionIndicatorImage", resourceCulture);
            }
        }
        
        public static string SelectStandardTest {
            get {
                return ResourceManager.GetString("SelectStandardTest", resourceCulture);
            }
        }
        
        public static string SelectTestToEdit {
            get {
                return ResourceManager.GetString("SelectTestToEdit", resourceCulture);
            }
        }
        
        public static string SelectVboxVideoFromList {
            get {
                return ResourceManager.GetString("SelectVboxVideoFromList", resourceCulture);
            }
        }
        
        public static string Semicircle {
            get {
                return ResourceManager.GetString("Semicircle", resourceCulture);
            }
        }
        
        public static string SendBackward {
            get {
                return ResourceManager.GetString("SendBackward", resourceCulture);
            }
        }
        
        public static string SendToBack {
            get {
                return ResourceManager.GetString("SendToBack", resourceCulture);
            }
        }
        
        public static string Sensitivity {
            get {
                return ResourceManager.GetString("Sensitivity", resourceCulture);
            }
        }
        
        public static string Serial {
            get {
                return ResourceManager.GetString("Serial", resourceCulture);
            }
        }
        
        public static string SerialApplication {
            get {
                return ResourceManager.GetString("SerialApplication", resourceCulture);
            }
        }
        
        public static string SerialApplicationTip {
            get {
                return ResourceManager.GetString("SerialApplicationTip", resourceCulture);
            }
        }
        
        public static string SetGates {
            get {
                return ResourceManager.GetString("SetGates", resourceCulture);
            }
        }
        
        public static string SetMaximum {
            get {
                return ResourceManager.GetString("SetMaximum", resourceCulture);
            }
        }
        
        public static string SetMinimum {
            get {
                return ResourceManager.GetString("SetMinimum", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string SetToZero {
            get {
                return ResourceManager.GetString("SetToZero", resourceCulture);
            }
        }
        
        public static string SeventyFivePercent {
            get {
                return ResourceManager.GetString("SeventyFivePercent", resourceCulture);
            }
        }
        
        public static string Shape {
            get {
                return ResourceManager.GetString("Shape", resourceCulture);
            }
        }
        
        public static string ShortYearMonthDay {
            get {
                return ResourceManager.GetString("ShortYearMonthDay", resourceCulture);
            }
        }
        
        public static string ShowGrid {
            get {
                return ResourceManager.GetString("ShowGrid", resourceCulture);
            }
        }
        
        public static string ShowStartFinish {
            get {
                return ResourceManager.GetString("ShowStartFinish", resourceCulture);
            }
        }
        
        public static string ShowTrack {
            get {
                return ResourceManager.GetString("ShowTrack", resourceCulture);
            }
        }
        
        public static string SignalType {
            get {
                return ResourceManager.GetString("SignalType", resourceCulture);
            }
        }
        
        public static string SixdB {
            get {
                return ResourceManager.GetString("SixdB", resourceCulture);
            }
        }
        
        public static string SixtyFps {
            get {
                return ResourceManager.GetString("SixtyFps", resourceCulture);
            }
        }
        
        public static string SixtyToZeroKmh {
            get {
                return ResourceManager.GetString("SixtyToZeroKmh", resourceCulture);
            }
        }
        
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        public static string Smoothing {
            get {
                return ResourceManager.GetString("Smoothing", resourceCulture);
            }
        }
        
        public static string SmoothLevelSettings {
            get {
                return ResourceManager.GetString("SmoothLevelSettings", resourceCulture);
            }
        }
        
        public static string SmoothLevelTip {
            get {
                return ResourceManager.GetString("SmoothLevelTip", resourceCulture);
            }
        }
        
        public static string SnapToGrid {
            get {
                return ResourceManager.GetString("SnapToGrid", resourceCulture);
            }
        }
        
        public static string South {
            get {
                return ResourceManager.GetString("South", resourceCulture);
            }
        }
        
        public static string Spacing {
            get {
                return ResourceManager.GetString("Spacing", resourceCulture);
            }
        }
        
        public static string Speed {
            get {
                return ResourceManager.GetString("Speed", resourceCulture);
            }
        }
        
        public static string SpeedAccuracyEstimate {
            get {
                return ResourceManager.GetString("SpeedAccuracyEstimate", resourceCulture);
            }
        }
        
        public static string Splits {
            get {
                return ResourceManager.GetString("Splits", resourceCulture);
            }
        }
        
        public static string ss {
            get {
                return ResourceManager.GetString("ss", resourceCulture);
            }
        }
        
        public static string StartLoggingWhenVehicleExceeds {
            get {
                return ResourceManager.GetString("StartLoggingWhenVehicleExceeds", resourceCulture);
            }
        }
        
        public static string StartOfTest {
            get {
                return ResourceManager.GetString("StartOfTest", resourceCulture);
            }
        }
        
        public static string StaticInformation {
            get {
                return ResourceManager.GetString("StaticInformation", resourceCulture);
            }
        }
        
        public static string StaticTarget {
            get {
                return ResourceManager.GetString("StaticTarget", resourceCulture);
            }
        }
        
        public static string StdExtd {
            get {
                return ResourceManager.GetString("StdExtd", resourceCulture);
            }
        }
        
        public static string Stereo {
            get {
                return ResourceManager.GetString("Stereo", resourceCulture);
            }
        }
        
        public static string StopLogDelay {
            get {
                return ResourceManager.GetString("StopLogDelay", resourceCulture);
            }
        }
        
        public static string StopLoggingWhenVehicleHasBeenStationaryFor {
            get {
                return ResourceManager.GetString("StopLoggingWhenVehicleHasBeenStationaryFor", resourceCulture);
            }
        }
        
        public static string StreamPreview {
            get {
                return ResourceManager.GetString("StreamPreview", resourceCulture);
            }
        }
        
        public static string SubType {
            get {
                return ResourceManager.GetString("SubType", resourceCulture);
            }
        }
        
        public static string SystemInformation {
            get {
                return ResourceManager.GetString("SystemInformation", resourceCulture);
            }
        }
        
        public static string TankPeriodIdle {
            get {
                return ResourceManager.GetString("TankPeriodIdle", resourceCulture);
            }
        }
        
        public static string TankPeriodLog {
            get {
                return ResourceManager.GetString("TankPeriodLog", resourceCulture);
            }
        }
        
        public static string TankPeriodSync {
            get {
                return ResourceManager.GetString("TankPeriodSync", resourceCulture);
            }
        }
        
        public static string TankPeriodSyncTip {
            get {
                return ResourceManager.GetString("TankPeriodSyncTip", resourceCulture);
            }
        }
        
        public static string Ten {
            get {
                return ResourceManager.GetString("Ten", resourceCulture);
            }
        }
        
        public static string TerminationRequired {
            get {
                return ResourceManager.GetString("TerminationRequired", resourceCulture);
            }
        }
        
        public static string Test {
            get {
                return ResourceManager.GetString("Test", resourceCulture);
            }
        }
        
        public static string TestValue {
            get {
                return ResourceManager.GetString("TestValue", resourceCulture);
            }
        }
        
        public static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }
        
        public static string TextAlignment {
            get {
                return ResourceManager.GetString("TextAlignment", resourceCulture);
            }
        }
        
        public static string TextCannotBeEmpty {
            get {
                return ResourceManager.GetString("TextCannotBeEmpty", resourceCulture);
            }
        }
        
        public static string Tf099CannotBeEnabledWithLidar {
            get {
                return ResourceManager.GetString("Tf099CannotBeEnabledWithLidar", resourceCulture);
            }
        }
        
        public static string ThermocoupleModule {
            get {
                return ResourceManager.GetString("ThermocoupleModule", resourceCulture);
            }
        }
        
        public static string Thickness {
            get {
                return ResourceManager.GetString("Thickness", resourceCulture);
            }
        }
        
        public static string Thirty {
            get {
                return ResourceManager.GetString("Thirty", resourceCulture);
            }
        }
        
        public static string ThirtyFps {
            get {
                return ResourceManager.GetString("ThirtyFps", resourceCulture);
            }
        }
        
        public static string ThreedB {
            get {
                return ResourceManager.GetString("ThreedB", resourceCulture);
            }
        }
        
        public static string ThreeHundredPercent {
            get {
                return ResourceManager.GetString("ThreeHundredPercent", resourceCulture);
            }
        }
        
        public static string ThrottlePosition {
            get {
                return ResourceManager.GetString("ThrottlePosition", resourceCulture);
            }
        }
        
        public static string TickChannelsToLog {
            get {
                return ResourceManager.GetString("TickChannelsToLog", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string Time1 {
            get {
                return ResourceManager.GetString("Time1", resourceCulture);
            }
        }
        
        public static string TimeAndDate {
            get {
                return ResourceManager.GetString("TimeAndDate", resourceCulture);
            }
        }
        
        public static string TimeMoving {
            get {
                return ResourceManager.GetString("TimeMoving", resourceCulture);
            }
        }
        
        public static string Timeout {
            get {
                return ResourceManager.GetString("Timeout", resourceCulture);
            }
        }
        
        public static string TimeStationary {
            get {
                return ResourceManager.GetString("TimeStationary", resourceCulture);
            }
        }
        
        public static string TimeTaken {
            get {
                return ResourceManager.GetString("TimeTaken", resourceCulture);
            }
        }
        
        public static string TimeZone {
            get {
                return ResourceManager.GetString("TimeZone", resourceCulture);
            }
        }
        
        public static string TimeZoneForTimeStamp {
            get {
                return ResourceManager.GetString("TimeZoneForTimeStamp", resourceCulture);
            }
        }
        
        public static string ToggleLogging {
            get {
                return ResourceManager.GetString("ToggleLogging", resourceCulture);
            }
        }
        
        public static string Top {
            get {
                return ResourceManager.GetString("Top", resourceCulture);
            }
        }
        
        public static string TopLeft {
            get {
                return ResourceManager.GetString("TopLeft", resourceCulture);
            }
        }
        
        public static string TopRight {
            get {
                return ResourceManager.GetString("TopRight", resourceCulture);
            }
        }
        
        public static string TopToBottom {
            get {
                return ResourceManager.GetString("TopToBottom", resourceCulture);
            }
        }
        
        public static string Track {
            get {
                return ResourceManager.GetString("Track", resourceCulture);
            }
        }
        
        public static string TrackLengthMetres {
            get {
                return ResourceManager.GetString("TrackLengthMetres", resourceCulture);
            }
        }
        
        public static string TrackmapDatabaseDateTime {
            get {
                return ResourceManager.GetString("TrackmapDatabaseDateTime", resourceCulture);
            }
        }
        
        public static string TrackmapDatabaseVersion {
            get {
                return ResourceManager.GetString("TrackmapDatabaseVersion", resourceCulture);
            }
        }
        
        public static string Transparent {
            get {
                return ResourceManager.GetString("Transparent", resourceCulture);
            }
        }
        
        public static string Triangle {
            get {
                return ResourceManager.GetString("Triangle", resourceCulture);
            }
        }
        
        public static string TriggerEvent {
            get {
                return ResourceManager.GetString("TriggerEvent", resourceCulture);
            }
        }
        
        public static string TwelvedB {
            get {
                return ResourceManager.GetString("TwelvedB", resourceCulture);
            }
        }
        
        public static string TwelvedB1 {
            get {
                return ResourceManager.GetString("TwelvedB1", resourceCulture);
            }
        }
        
        public static string Twenty {
            get {
                return ResourceManager.GetString("Twenty", resourceCulture);
            }
        }
        
        public static string TwentyCm {
            get {
                return ResourceManager.GetString("TwentyCm", resourceCulture);
            }
        }
        
        public static string TwoCamera {
            get {
                return ResourceManager.GetString("TwoCamera", resourceCulture);
            }
        }
        
        public static string TwoHundredAndSeventyDegrees {
            get {
                return ResourceManager.GetString("TwoHundredAndSeventyDegrees", resourceCulture);
            }
        }
        
        public static string TwoHundredFiftyKBit {
            get {
                return ResourceManager.GetString("TwoHundredFiftyKBit", resourceCulture);
            }
        }
        
        public static string TwoHundredFiftyPercent {
            get {
                return ResourceManager.GetString("TwoHundredFiftyPercent", resourceCulture);
            }
        }
        
        public static string TwoHundredPercent {
            get {
                return ResourceManager.GetString("TwoHundredPercent", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string TypeExpressionHere {
            get {
                return ResourceManager.GetString("TypeExpressionHere", resourceCulture);
            }
        }
        
        public static string UnableToSetAsBackgroundImage {
            get {
                return ResourceManager.GetString("UnableToSetAsBackgroundImage", resourceCulture);
            }
        }
        
        public static string UnableToSetAsMarkerImage {
            get {
                return ResourceManager.GetString("UnableToSetAsMarkerImage", resourceCulture);
            }
        }
        
        public static string UnableToSetAsNeedleImage {
            get {
                return ResourceManager.GetString("UnableToSetAsNeedleImage", resourceCulture);
            }
        }
        
        public static string UnableToSetAsRangeImage {
            get {
                return ResourceManager.GetString("UnableToSetAsRangeImage", resourceCulture);
            }
        }
        
        public static string Ungroup {
            get {
                return ResourceManager.GetString("Ungroup", resourceCulture);
            }
        }
        
        public static string Units {
            get {
                return ResourceManager.GetString("Units", resourceCulture);
            }
        }
        
        public static string UnitSerialNumber {
            get {
                return ResourceManager.GetString("UnitSerialNumber", resourceCulture);
            }
        }
        
        public static string UnitType {
            get {
                return ResourceManager.GetString("UnitType", resourceCulture);
            }
        }
        
        public static string Unlimited {
            get {
                return ResourceManager.GetString("Unlimited", resourceCulture);
            }
        }
        
        public static string Upload {
            get {
                return ResourceManager.GetString("Upload", resourceCulture);
            }
        }
        
        public static string UsbDrive {
            get {
                return ResourceManager.GetString("UsbDrive", resourceCulture);
            }
        }
        
        public static string UseOneFootRollOut {
            get {
                return ResourceManager.GetString("UseOneFootRollOut", resourceCulture);
            }
        }
        
        public static string UseOneFootRollOutAbbreviated {
            get {
                return ResourceManager.GetString("UseOneFootRollOutAbbreviated", resourceCulture);
            }
        }
        
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        public static string UserConfigurable {
            get {
                return ResourceManager.GetString("UserConfigurable", resourceCulture);
            }
        }
        
        public static string UserConfigurableString {
            get {
                return ResourceManager.GetString("UserConfigurableString", resourceCulture);
            }
        }
        
        public static string UserDefined {
            get {
                return ResourceManager.GetString("UserDefined", resourceCulture);
            }
        }
        
        public static string UserImage {
            get {
                return ResourceManager.GetString("UserImage", resourceCulture);
            }
        }
        
        public static string UtcTime {
            get {
                return ResourceManager.GetString("UtcTime", resourceCulture);
            }
        }
        
        public static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        
        public static string ValueAlreadyUsedByCanChannel {
            get {
                return ResourceManager.GetString("ValueAlreadyUsedByCanChannel", resourceCulture);
            }
        }
        
        public static string ValueAlreadyUsedByMathsChannel {
            get {
                return ResourceManager.GetString("ValueAlreadyUsedByMathsChannel", resourceCulture);
            }
        }
        
        public static string ValueCannotBeEmpty {
            get {
                return ResourceManager.GetString("ValueCannotBeEmpty", resourceCulture);
            }
        }
        
        public static string ValueCannotBeZero {
            get {
                return ResourceManager.GetString("ValueCannotBeZero", resourceCulture);
            }
        }
        
        public static string ValueCannotContainFollowingCharacters {
            get {
                return ResourceManager.GetString("ValueCannotContainFollowingCharacters", resourceCulture);
            }
        }
        
        public static string ValueCannotContainTheseCharacters {
            get {
                return ResourceManager.GetString("ValueCannotContainTheseCharacters", resourceCulture);
            }
        }
        
        public static string ValueCanOnlyContainAlphaNumericCharacters {
            get {
                return ResourceManager.GetString("ValueCanOnlyContainAlphaNumericCharacters", resourceCulture);
            }
        }
        
        public static string ValueMustStartWithAlphaCharacter {
            get {
                return ResourceManager.GetString("ValueMustStartWithAlphaCharacter", resourceCulture);
            }
        }
        
        public static string VbController {
            get {
                return ResourceManager.GetString("VbController", resourceCulture);
            }
        }
        
        public static string VboFileName {
            get {
                return ResourceManager.GetString("VboFileName", resourceCulture);
            }
        }
        
        public static string VBoxCan {
            get {
                return ResourceManager.GetString("VBoxCan", resourceCulture);
            }
        }
        
        public static string VBoxComms {
            get {
                return ResourceManager.GetString("VBoxComms", resourceCulture);
            }
        }
        
        public static string VBoxDataSource {
            get {
                return ResourceManager.GetString("VBoxDataSource", resourceCulture);
            }
        }
        
        public static string Vci {
            get {
                return ResourceManager.GetString("Vci", resourceCulture);
            }
        }
        
        public static string VciModeRequired {
            get {
                return ResourceManager.GetString("VciModeRequired", resourceCulture);
            }
        }
        
        public static string VehicleDatabase {
            get {
                return ResourceManager.GetString("VehicleDatabase", resourceCulture);
            }
        }
        
        public static string VehicleSpeed {
            get {
                return ResourceManager.GetString("VehicleSpeed", resourceCulture);
            }
        }
        
        public static string VelocityAverage {
            get {
                return ResourceManager.GetString("VelocityAverage", resourceCulture);
            }
        }
        
        public static string VelocityEnd {
            get {
                return ResourceManager.GetString("VelocityEnd", resourceCulture);
            }
        }
        
        public static string VelocityMax {
            get {
                return ResourceManager.GetString("VelocityMax", resourceCulture);
            }
        }
        
        public static string VerticalPositionAccuracyEstimate {
            get {
                return ResourceManager.GetString("VerticalPositionAccuracyEstimate", resourceCulture);
            }
        }
        
        public static string VerticalSpeed {
            get {
                return ResourceManager.GetString("VerticalSpeed", resourceCulture);
            }
        }
        
        public static string Video {
            get {
                return ResourceManager.GetString("Video", resourceCulture);
            }
        }
        
        public static string VideoAndGraphics {
            get {
                return ResourceManager.GetString("VideoAndGraphics", resourceCulture);
            }
        }
        
        public static string VideoFileName {
            get {
                return ResourceManager.GetString("VideoFileName", resourceCulture);
            }
        }
        
        public static string VideoImageFlip_Auto {
            get {
                return ResourceManager.GetString("VideoImageFlip_Auto", resourceCulture);
            }
        }
        
        public static string VideoImageFlip_Auto_Subtitle {
            get {
                return ResourceManager.GetString("VideoImageFlip_Auto_Subtitle", resourceCulture);
            }
        }
        
        public static string VideoImageFlip_InvertedMount {
            get {
                return ResourceManager.GetString("VideoImageFlip_InvertedMount", resourceCulture);
            }
        }
        
        public static string VideoImageFlip_InvertedMount_Subtitle {
            get {
                return ResourceManager.GetString("VideoImageFlip_InvertedMount_Subtitle", resourceCulture);
            }
        }
        
        public static string VideoImageFlip_RearView {
            get {
                return ResourceManager.GetString("VideoImageFlip_RearView", resourceCulture);
            }
        }
        
        public static string VideoImageFlip_RearView_Subtitle {
            get {
                return ResourceManager.GetString("VideoImageFlip_RearView_Subtitle", resourceCulture);
            }
        }
        
        public static string VideoImageFlip_RearViewInvertedMount {
            get {
                return ResourceManager.GetString("VideoImageFlip_RearViewInvertedMount", resourceCulture);
            }
        }
        
        public static string VideoImageFlip_RearViewInvertedMount_Subtitle {
            get {
                return ResourceManager.GetString("VideoImageFlip_RearViewInvertedMount_Subtitle", resourceCulture);
            }
        }
        
        public static string VideoImageFlip_Standard {
            get {
                return ResourceManager.GetString("VideoImageFlip_Standard", resourceCulture);
            }
        }
        
        public static string VideoImageFlip_Standard_Subtitle {
            get {
                return ResourceManager.GetString("VideoImageFlip_Standard_Subtitle", resourceCulture);
            }
        }
        
        public static string VideoPreBuffer {
            get {
                return ResourceManager.GetString("VideoPreBuffer", resourceCulture);
            }
        }
        
        public static string VideoQualityTip {
            get {
                return ResourceManager.GetString("VideoQualityTip", resourceCulture);
            }
        }
        
        public static string VideoVBoxType {
            get {
                return ResourceManager.GetString("VideoVBoxType", resourceCulture);
            }
        }
        
        public static string Visible {
            get {
                return ResourceManager.GetString("Visible", resourceCulture);
            }
        }
        
        public static string VMax {
            get {
                return ResourceManager.GetString("VMax", resourceCulture);
            }
        }
        
        public static string Vvb10Hz {
            get {
                return ResourceManager.GetString("Vvb10Hz", resourceCulture);
            }
        }
        
        public static string Vvb20Hz {
            get {
                return ResourceManager.GetString("Vvb20Hz", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string WarningBeepEnabled {
            get {
                return ResourceManager.GetString("WarningBeepEnabled", resourceCulture);
            }
        }
        
        public static string WarningBeepTooltip {
            get {
                return ResourceManager.GetString("WarningBeepTooltip", resourceCulture);
            }
        }
        
        public static string West {
            get {
                return ResourceManager.GetString("West", resourceCulture);
            }
        }
        
        public static string WhenFalse {
            get {
                return ResourceManager.GetString("WhenFalse", resourceCulture);
            }
        }
        
        public static string WhenTrue {
            get {
                return ResourceManager.GetString("WhenTrue", resourceCulture);
            }
        }
        
        public static string Width {
            get {
                return ResourceManager.GetString("Width", resourceCulture);
            }
        }
        
        public static string XAxis {
            get {
                return ResourceManager.GetString("XAxis", resourceCulture);
            }
        }
        
        public static string YAxis {
            get {
                return ResourceManager.GetString("YAxis", resourceCulture);
            }
        }
        
        public static string Year {
            get {
                return ResourceManager.GetString("Year", resourceCulture);
            }
        }
        
        public static string YearMonthDay {
            get {
                return ResourceManager.GetString("YearMonthDay", resourceCulture);
            }
        }
        
        public static string ZephyrBioharness3 {
            get {
                return ResourceManager.GetString("ZephyrBioharness3", resourceCulture);
            }
        }
        
        public static string Zero {
            get {
                return ResourceManager.GetString("Zero", resourceCulture);
            }
        }
        
        public static string ZerodB {
            get {
                return ResourceManager.GetString("ZerodB", resourceCulture);
            }
        }
        
        public static string ZeroDegrees {
            get {
                return ResourceManager.GetString("ZeroDegrees", resourceCulture);
            }
        }
        
        public static string ZeroToOneHundredKmh {
            get {
                return ResourceManager.GetString("ZeroToOneHundredKmh", resourceCulture);
            }
        }
        
        public static string ZeroToOneHundredKmhOneFootRollout {
            get {
                return ResourceManager.GetString("ZeroToOneHundredKmhOneFootRollout", resourceCulture);
            }
        }
        
        public static string ZeroToSixtyKmh {
            get {
                return ResourceManager.GetString("ZeroToSixtyKmh", resourceCulture);
            }
        }
        
        public static string ZeroToSixtyKmhOneFootRollout {
            get {
                return ResourceManager.GetString("ZeroToSixtyKmhOneFootRollout", resourceCulture);
            }
        }
        
        public static string ZeroToThreeHundredKmh {
            get {
                return ResourceManager.GetString("ZeroToThreeHundredKmh", resourceCulture);
            }
        }
        
        public static string ZeroToThreeHundredKmhOneFootRollout {
            get {
                return ResourceManager.GetString("ZeroToThreeHundredKmhOneFootRollout", resourceCulture);
            }
        }
        
        public static string ZeroToTwoHundredKmh {
            get {
                return ResourceManager.GetString("ZeroToTwoHundredKmh", resourceCulture);
            }
        }
        
        public static string ZeroToTwoHundredKmhOneFootRollout {
            get {
                return ResourceManager.GetString("ZeroToTwoHundredKmhOneFootRollout", resourceCulture);
            }
        }
        
        public static string Zoom {
            get {
                return ResourceManager.GetString("Zoom", resourceCulture);
            }
        }
        
        public static string ZoomIn {
            get {
                return ResourceManager.GetString("ZoomIn", resourceCulture);
            }
        }
        
        public static string ZoomInOut {
            get {
                return ResourceManager.GetString("ZoomInOut", resourceCulture);
            }
        }
        
        public static string ZoomOut {
            get {
                return ResourceManager.GetString("ZoomOut", resourceCulture);
            }
        }
    }
}
