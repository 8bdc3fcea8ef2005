/*
 * Keeps the user's preferences in memory and persists them as indented JSON in a fixed folder
 * under local application data. At startup, PreInitialize works on a plain UserSettingsData before
 * any instance exists: it reads the JSON file, or migrates the newest legacy user.config XML,
 * stamps the current version and writes if needed. The UserSettings constructor then loads the
 * same file into backing fields through ApplyData, runs the version check again, builds the
 * update-check command and registers a messenger handler that answers product requests. Property
 * setters only raise PropertyChanged; changes reach disk through Save, which goes through ToData
 * and SaveData's temp-file-then-rename write.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Core;
using Racelogic.Core.Win;
using ZenveTec.Properties;
using ZenveTec.Settings;

namespace ZenveTec;

/// <summary>
/// An instance is expected in application resources under the key "UserSettings", because the
/// static SelectedProduct finds its backing field through that entry.
/// </summary>
public class UserSettings : INotifyPropertyChanged
{
    // ── Settings location ────────────────────────────────────────────────────
    private static readonly string SettingsFilePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "Melmevo", "VBOXVideo", "usersettings.json");

    /// <summary>
    /// Enums are written as their member names rather than numbers, so reordering enum members
    /// keeps stored values meaningful, but renaming one makes the file fail to load.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    // ── Private backing fields ──────────────────────────────────────────────
    private string _lastVersion;
    /// <summary>
    /// ApplyData assigns these fields directly, so loading never raises PropertyChanged and never
    /// triggers setter side effects.
    /// </summary>
    private bool _automaticallyCheckForUpdates;
    private bool _autoUpdateElements;
    private string _backgroundImageFolder;
    private GridSpacingType _gridSpacing;
    private CultureInfo _language;
    private string _removableDrive;
    private bool _showGrid;
    private bool _snapToGrid;
    private SceneLeftMouseButtonActionType _sceneLeftMouseButtonAction;
    private SceneMouseWheelActionType _sceneMouseWheelAction;
    /// <summary>
    /// Read by the messenger reply in the constructor and, through the resource instance, by the
    /// static SelectedProduct.
    /// </summary>
    private ProductType _selectedProduct;
    private bool _showProductSelectionOnStartup;
    private bool _showTransparentElements;
    private bool _callUpgrade;
    private Themes.AppTheme _appTheme;

    /// <summary>
    /// Set to true only in PreInitialize when the stored version differs from the running one;
    /// nothing here sets it back to false.
    /// </summary>
    internal static bool DefaultsNeedRefresh { get; private set; }

    /// <summary>
    /// Must run before the constructor. If it saves a new LastVersion, EnsureUpgrade later finds a
    /// match and does nothing. SaveData is not wrapped in a try here, so a failed write surfaces to
    /// the caller.
    /// </summary>
    public static void PreInitialize()
    {
        UserSettingsData data;
        bool fileExists = File.Exists(SettingsFilePath);

        if (fileExists)
        {
            data = LoadFromJson();
        }
        else
        {
            // A null from migration means no legacy file could be read, so the built-in defaults
            // are used.
            data = TryMigrateFromXml() ?? new UserSettingsData();
        }

        // Version check - mirrors EnsureUpgrade() logic but uses the data object.
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
        // With no file-version attribute the version is "0.0.0".
        string appVersion = attributes.Length == 0 ? "0.0.0" : ((AssemblyFileVersionAttribute)attributes[0]).Version;
        if (appVersion.Contains("*"))
        {
            // A wildcard version such as "1.2.*" becomes "1.2.0", which Version can parse.
            appVersion = appVersion.Replace('*', '0');
        }

        Version version  = new(appVersion);
        string strVersion = $"{version.Major}.{version.Minor}.{version.Build}";

        // A missing file is always written, so data migrated from XML or left at defaults lands in
        // JSON at once.
        bool needsSave = !fileExists;

        if (data.LastVersion != strVersion)
        {
            data.LastVersion = strVersion;
            needsSave = true;
            DefaultsNeedRefresh = true;

            string versionsFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Melmevo", "VBOX Video", "Versions");
            if (Directory.Exists(versionsFolder))
            {
                // Failures while deleting the versions folder are ignored, and startup continues.
                try { Directory.Delete(versionsFolder, recursive: true); }
                catch { }
            }
        }

        if (needsSave)
        {
            SaveData(data);
        }
    }

    // ── Constructor ──────────────────────────────────────────────────────────

    public UserSettings()
    {
        // Must come before EnsureUpgrade, which compares against the LastVersion loaded here.
        LoadFromDisk();

        EnsureUpgrade();

        CheckForUpdatesAutomatically = new Racelogic.Core.Win.RacelogicCommand(
            ExecuteCheckForUpdates,
            CanCheckForUpdates);

        // Respond to the product type request.
        WeakReferenceMessenger.Default.Register<UserSettings, RequestProductMessage>(this, (recipient, message) =>
        {
            // Reply throws if the request already has a response, so only the first responding
            // instance answers. The weak registration does not keep this instance alive.
            if (!message.HasReceivedResponse)
            {
                message.Reply(recipient._selectedProduct);
            }
        });
    }

    // ── INotifyPropertyChanged ───────────────────────────────────────────────

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters call this with no
    /// argument.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public string LastVersion
    {
        get => _lastVersion;
        // Setters never save; a changed value lives only in memory until Save is called.
        set { if (_lastVersion != value) { _lastVersion = value; OnPropertyChanged(); } }
    }

    public bool AutomaticallyCheckForUpdates
    {
        get => _automaticallyCheckForUpdates;
        set
        {
            if (_automaticallyCheckForUpdates != value)
            {
                // Besides storing the flag, this resets ActiveButton on the "ViewProperties"
                // resource, which must exist when the setter runs.
                _automaticallyCheckForUpdates = value;
                ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton
                    = ActiveButtonType.None;
                OnPropertyChanged();
            }
        }
    }

    public bool AutoUpdateElements
    {
        get => _autoUpdateElements;
        set { if (_autoUpdateElements != value) { _autoUpdateElements = value; OnPropertyChanged(); } }
    }

    public string BackgroundImageFolder
    {
        get => _backgroundImageFolder;
        set { if (_backgroundImageFolder != value) { _backgroundImageFolder = value; OnPropertyChanged(); } }
    }

    public GridSpacingType GridSpacing
    {
        get => _gridSpacing;
        set { if (_gridSpacing != value) { _gridSpacing = value; OnPropertyChanged(); } }
    }

    public ICommand CheckForUpdatesAutomatically { get; private set; }

    public CultureInfo Language
    {
        get => _language;
        // The static Equals handles null on either side, so clearing or setting a culture from
        // null still compares correctly.
        set { if (!Equals(_language, value)) { _language = value; OnPropertyChanged(); } }
    }

    public string RemovableDrive
    {
        get => _removableDrive;
        set { if (_removableDrive != value) { _removableDrive = value; OnPropertyChanged(); } }
    }

    public bool ShowGrid
    {
        get => _showGrid;
        set { if (_showGrid != value) { _showGrid = value; OnPropertyChanged(); } }
    }

    public bool SnapToGrid
    {
        get => _snapToGrid;
        set { if (_snapToGrid != value) { _snapToGrid = value; OnPropertyChanged(); } }
    }

    public SceneLeftMouseButtonActionType SceneLeftMouseButtonAction
    {
        get => _sceneLeftMouseButtonAction;
        set { if (_sceneLeftMouseButtonAction != value) { _sceneLeftMouseButtonAction = value; OnPropertyChanged(); } }
    }

    public SceneMouseWheelActionType SceneMouseWheelAction
    {
        get => _sceneMouseWheelAction;
        set { if (_sceneMouseWheelAction != value) { _sceneMouseWheelAction = value; OnPropertyChanged(); } }
    }

    /// <summary>
    /// With no "UserSettings" resource the getter returns default(ProductType) and the setter does
    /// nothing. Otherwise, save happens only when the value changes, but the binding notification
    /// and ProductTypeChangedMessage go out on every set.
    /// </summary>
    public static ProductType SelectedProduct
    {
        get
        {
            var inst = Application.Current?.Resources["UserSettings"] as UserSettings;
            return inst?._selectedProduct ?? default(ProductType);
        }
        set
        {
            var inst = Application.Current?.Resources["UserSettings"] as UserSettings;
            if (inst is not null)
            {
                if (inst._selectedProduct != value)
                {
                    inst._selectedProduct = value;
                    inst.Save();
                }
                inst.OnPropertyChanged(nameof(SelectedProductForBinding));
                WeakReferenceMessenger.Default.Send(ProductTypeChangedMessage.Create(value));
            }
        }
    }

    /// <summary>
    /// Instance wrapper so XAML bindings can observe the static value through this object's
    /// PropertyChanged.
    /// </summary>
    public ProductType SelectedProductForBinding => SelectedProduct;

    public bool ShowProductSelectionOnStartup
    {
        get => _showProductSelectionOnStartup;
        set { if (_showProductSelectionOnStartup != value) { _showProductSelectionOnStartup = value; OnPropertyChanged(); } }
    }

    public bool ShowTransparentElements
    {
        get => _showTransparentElements;
        set { if (_showTransparentElements != value) { _showTransparentElements = value; OnPropertyChanged(); } }
    }

    public bool CallUpgrade
    {
        get => _callUpgrade;
        set { if (_callUpgrade != value) { _callUpgrade = value; OnPropertyChanged(); } }
    }

    public Themes.AppTheme AppTheme
    {
        get => _appTheme;
        set { if (_appTheme != value) { _appTheme = value; OnPropertyChanged(); } }
    }

    // ── Save ─────────────────────────────────────────────────────────────────

    public void Save()
    {
        // All exceptions are swallowed, so a failed write leaves the previous file in place and
        // reports nothing.
        try { SaveData(ToData()); } catch { }
    }

    // ── Private helpers ───────────────────────────────────────────────────────

    private static void SaveData(UserSettingsData data)
    {
        // The path is built from a fixed folder, so it always has a directory part.
        string dir = Path.GetDirectoryName(SettingsFilePath)!;
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        string json = JsonSerializer.Serialize(data, JsonOptions);
        // Atomic write: write to a sibling .tmp then rename so a crash mid-save
        // leaves the old file intact rather than producing a truncated JSON file.
        string tmpPath = SettingsFilePath + ".tmp";
        File.WriteAllText(tmpPath, json);
        // The rename replaces the real file only after the full JSON has been written to the .tmp
        // file.
        File.Move(tmpPath, SettingsFilePath, overwrite: true);
    }

    /// <summary>
    /// Used only by the constructor. Unlike PreInitialize, its first-run save goes through Save, so
    /// write errors are ignored.
    /// </summary>
    private void LoadFromDisk()
    {
        UserSettingsData data;
        if (File.Exists(SettingsFilePath))
        {
            data = LoadFromJson();
        }
        else
        {
            data = TryMigrateFromXml() ?? new UserSettingsData();
            // Apply silently then save so next startup uses JSON.
            ApplyData(data);
            Save();
            return;
        }

        ApplyData(data);
    }

    private static UserSettingsData LoadFromJson()
    {
        try
        {
            string json = File.ReadAllText(SettingsFilePath);
            // A file containing the JSON literal null deserializes to null and is replaced by
            // defaults. Properties missing from the file keep UserSettingsData's initializers.
            return JsonSerializer.Deserialize<UserSettingsData>(json, JsonOptions) ?? new UserSettingsData();
        }
        catch
        {
            // Back up the corrupted file so it's not silently overwritten on the
            // next Save() call - the user's settings may be recoverable.
            try
            {
                // The backup name is timestamped to the second, so a second corruption within the
                // same second overwrites the first backup.
                string backupPath = SettingsFilePath + ".corrupt." + DateTime.Now.ToString("yyyyMMddHHmmss");
                File.Copy(SettingsFilePath, backupPath, overwrite: true);
            }
            catch { }
            // After a failed read all settings fall back to defaults, and the next save replaces
            // the corrupt file.
            return new UserSettingsData();
        }
    }

    private void ApplyData(UserSettingsData data)
    {
        // Null strings become empty here, while RemovableDrive and Language may stay null.
        _lastVersion                  = data.LastVersion ?? "";
        _automaticallyCheckForUpdates = data.AutomaticallyCheckForUpdates;
        _autoUpdateElements           = data.AutoUpdateElements;
        _backgroundImageFolder        = data.BackgroundImageFolder ?? "";
        _gridSpacing                  = data.GridSpacing;
        try
        {
            // An unknown culture name throws from the CultureInfo constructor, and the catch below
            // turns that into null.
            _language = !string.IsNullOrEmpty(data.Language)
                ? new CultureInfo(data.Language)
                : null;
        }
        catch
        {
            _language = null; // Unknown culture in settings file → fall back to system default.
        }
        _removableDrive               = data.RemovableDrive;
        _showGrid                     = data.ShowGrid;
        _snapToGrid                   = data.SnapToGrid;
        _sceneLeftMouseButtonAction   = data.SceneLeftMouseButtonAction;
        _sceneMouseWheelAction        = data.SceneMouseWheelAction;
        _selectedProduct              = data.SelectedProduct;
        _showProductSelectionOnStartup = data.ShowProductSelectionOnStartup;
        _showTransparentElements      = data.ShowTransparentElements;
        _callUpgrade                  = data.CallUpgrade;
        _appTheme                     = data.AppTheme;
    }

    /// <summary>
    /// Inverse of ApplyData. A culture is stored by Name, so "en-GB" round-trips. The invariant
    /// culture's empty Name reloads as null.
    /// </summary>
    private UserSettingsData ToData() => new()
    {
        LastVersion                  = _lastVersion ?? "",
        AutomaticallyCheckForUpdates = _automaticallyCheckForUpdates,
        AutoUpdateElements           = _autoUpdateElements,
        BackgroundImageFolder        = _backgroundImageFolder ?? "",
        GridSpacing                  = _gridSpacing,
        Language                     = _language?.Name,
        RemovableDrive               = _removableDrive,
        ShowGrid                     = _showGrid,
        SnapToGrid                   = _snapToGrid,
        SceneLeftMouseButtonAction   = _sceneLeftMouseButtonAction,
        SceneMouseWheelAction        = _sceneMouseWheelAction,
        SelectedProduct              = _selectedProduct,
        ShowProductSelectionOnStartup = _showProductSelectionOnStartup,
        ShowTransparentElements      = _showTransparentElements,
        CallUpgrade                  = _callUpgrade,
        AppTheme                     = _appTheme
    };

    /// <summary>
    /// Cross-version migration: reads the most recently modified user.config from the previous
    /// AppData location using System.Xml.Linq directly (no ConfigurationManager).
    /// </summary>
    private static UserSettingsData TryMigrateFromXml()
    {
        // Any I/O or XML error during the search or parse yields null, and callers then use
        // defaults.
        try
        {
            string legacyBase = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melmevo");
            if (!Directory.Exists(legacyBase))
            {
                return null;
            }

            // Searches every subfolder of the legacy base folder. When several copies exist, the
            // most recently written one wins.
            string[] found = Directory.GetFiles(legacyBase, "user.config", SearchOption.AllDirectories);
            if (found.Length == 0)
            {
                return null;
            }

            string xmlPath = found.OrderByDescending(f => File.GetLastWriteTimeUtc(f)).First();
            return ParseXmlUserConfig(xmlPath);
        }
        catch
        {
            return null;
        }
    }

    private static UserSettingsData ParseXmlUserConfig(string xmlPath)
    {
        var data = new UserSettingsData();
        // Malformed XML throws here and is caught by TryMigrateFromXml, so no settings are
        // migrated.
        var doc = System.Xml.Linq.XDocument.Load(xmlPath);

        // Settings are stored under <ZenveTec.UserSettings> -> <setting name="...">
        var container = doc.Descendants("ZenveTec.UserSettings").FirstOrDefault();
        if (container == null)
        {
            return data;
        }

        // Each setting is parsed on its own. A bad value skips only that setting, leaving its
        // default, and unknown names are ignored.
        foreach (var setting in container.Elements("setting"))
        {
            string name = setting.Attribute("name")?.Value ?? "";
            // A missing value element gives "", which makes bool.Parse and Enum.Parse throw, so
            // that setting keeps its default.
            string value = setting.Element("value")?.Value ?? "";

            try
            {
                switch (name)
                {
                    case "LastVersion":                    data.LastVersion = value; break;
                    case "AutomaticallyCheckForUpdates":   data.AutomaticallyCheckForUpdates = bool.Parse(value); break;
                    case "AutoUpdateElements":             data.AutoUpdateElements = bool.Parse(value); break;
                    case "BackgroundImageFolder":          data.BackgroundImageFolder = value; break;
                    case "GridSpacing":                    data.GridSpacing = Enum.Parse<GridSpacingType>(value); break;
                    case "Language":
                        // An empty language entry leaves Language null, which ApplyData treats as
                        // "use the system default".
                        if (string.IsNullOrEmpty(value)) break;
                        data.Language = value; break;
                    case "RemovableDrive":                 data.RemovableDrive = string.IsNullOrEmpty(value) ? null : value; break;
                    case "ShowGrid":                       data.ShowGrid = bool.Parse(value); break;
                    case "SnapToGrid":                     data.SnapToGrid = bool.Parse(value); break;
                    case "SceneLeftMouseButtonAction":     data.SceneLeftMouseButtonAction = Enum.Parse<SceneLeftMouseButtonActionType>(value); break;
                    case "SceneMouseWheelAction":          data.SceneMouseWheelAction = Enum.Parse<SceneMouseWheelActionType>(value); break;
                    case "SelectedProduct":                data.SelectedProduct = Enum.Parse<ProductType>(value); break;
                    case "ShowProductSelectionOnStartup":  data.ShowProductSelectionOnStartup = bool.Parse(value); break;
                    case "ShowTransparentElements":        data.ShowTransparentElements = bool.Parse(value); break;
                    case "CallUpgrade":                    data.CallUpgrade = bool.Parse(value); break;
                    case "AppTheme":                       data.AppTheme = Enum.Parse<Themes.AppTheme>(value); break;
                }
            }
            catch { }
        }

        return data;
    }

    /// <summary>
    /// Runs the same version comparison as PreInitialize, but through the LastVersion setter, so
    /// PropertyChanged fires. Returns true only when the stored version differed.
    /// </summary>
    private bool EnsureUpgrade()
    {
        bool needsUpgrade = false;

        // Set assembly version.
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
        string appVersion = attributes.Length == 0 ? "0.0.0" : ((AssemblyFileVersionAttribute)attributes[0]).Version;
        if (appVersion.Contains("*"))
        {
            appVersion = appVersion.Replace('*', '0');
        }

        Version version = new(appVersion);
        string strVersion = $"{version.Major}.{version.Minor}.{version.Build}";

        // If the new version hasn't been run before, upgrade.
        if (LastVersion != strVersion)
        {
            // Upgrade app.
            LastVersion = strVersion;
            // Goes through Save, so a failed write is ignored and the version check will run again
            // next start.
            Save();

            needsUpgrade = true;

            // Delete Versions folder.
            string path = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Melmevo",
                "VBOX Video", "Versions");
            if (Directory.Exists(path))
            {
                try
                {
                    Directory.Delete(path, true);
                }
                catch (Exception)
                {
                }
            }
        }

        return needsUpgrade;
    }

    /// <summary>
    /// When the "ViewProperties" resource is missing, the indexer yields null and the command stays
    /// enabled. Otherwise it is disabled while Busy reports work in progress.
    /// </summary>
    private bool CanCheckForUpdates(object? param)
    {
        ViewProperties? viewProperties = (ViewProperties)Application.Current.Resources["ViewProperties"];
        return viewProperties is null || !viewProperties.Busy.IsBusy;
    }

    private void ExecuteCheckForUpdates(object? param)
    {
        // Running the command does nothing unless the user enabled automatic checks.
        if (AutomaticallyCheckForUpdates)
        {
            ViewProperties? viewProperties = (ViewProperties)Application.Current.Resources["ViewProperties"];
            viewProperties.CheckForUpdates(false);
        }
    }
}

/// <summary>
/// POCO used for JSON (de)serialization of user settings.
/// Using a separate class keeps UserSettings free of serializer-specific concerns.
/// </summary>
internal class UserSettingsData
{
    /// <summary>
    /// These initializers are the defaults for a new user, for properties absent from the JSON, and
    /// the starting point for XML migration.
    /// </summary>
    public string LastVersion { get; set; } = "";
    public bool AutomaticallyCheckForUpdates { get; set; } = true;
    public bool AutoUpdateElements { get; set; } = true;
    public string BackgroundImageFolder { get; set; } = "";
    public GridSpacingType GridSpacing { get; set; } = GridSpacingType.Twenty;
    public string Language { get; set; }
    public string RemovableDrive { get; set; }
    public bool ShowGrid { get; set; } = true;
    public bool SnapToGrid { get; set; }
    public SceneLeftMouseButtonActionType SceneLeftMouseButtonAction { get; set; }
    public SceneMouseWheelActionType SceneMouseWheelAction { get; set; }
    /// <summary>
    /// A user with no stored choice starts on HD1.
    /// </summary>
    public ProductType SelectedProduct { get; set; } = ProductType.HD1;
    public bool ShowProductSelectionOnStartup { get; set; } = true;
    public bool ShowTransparentElements { get; set; }
    public bool CallUpgrade { get; set; } = true;
    public Themes.AppTheme AppTheme { get; set; }
}
