using Racelogic.DataSource;
using Racelogic.Permissions;
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using ZenveTec.Properties;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// ViewModel for logging settings.
    /// </summary>
    public class LoggingSettings : ZenveTec.Settings.LoggingSettings, IDataErrorInfo
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so AdvancedLogging always returns
        /// the same object.
        /// </summary>
        AdvancedLoggingSettings advancedLogSettings;
        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="isEditable">Whether the settings can be edited.</param>
        public LoggingSettings(bool isEditable) : base(isEditable, (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue, 
                RegisteredFunctions.IsRegistered(RegisteredFunction.CanExportDbc), RegisteredFunctions.IsRegistered(RegisteredFunction.CanExportMessages), 
                RegisteredFunctions.IsRegistered(RegisteredFunction.RecordVideo))
        {
            advancedLogSettings = new AdvancedLoggingSettings();
        }
        /// <summary>
        /// Gets the <see cref="ZenveTec.Settings.IAdvancedLogging"/> settings which are used by this control.
        /// </summary>
        public override IAdvancedLogging AdvancedLogging => advancedLogSettings;
        /// <summary>
        /// Gets/sets whether any settings have been changed.
        /// </summary>
        public override bool HasChanged 
        { 
            get => base.HasChanged; 
            protected set => base.HasChanged = value; 
        }
        #region IDataErrorInfo
        /// <summary>
        /// Get information about changes to a property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>An error message if the property name is not valid.</returns>
        public string this[string propertyName]
        {
            get
            {
                string errorMessage = null;
                // Only FormatSeparator is validated. Every other property name returns null,
                // meaning no error.
                if(string.Equals(propertyName, nameof(FormatSeparator)))
                {
                    if (!AddToLibraryViewModel.CheckNameOk(FormatSeparator, null, true, true))
                    {
                        errorMessage = Resources.SeparatorInvalidCharacters;
                    }
                }
                return errorMessage;
            }
        }
        /// <summary>
        /// Not implemented.
        /// </summary>
        public string Error => throw new NotImplementedException();
        #endregion
        public override void ClearHasChanged()
        {
            base.ClearHasChanged();
        }
        /// <summary>
        /// Called when the user presses the save, ok or apply buttons.
        /// </summary>
        /// <param name="result">true if settings can be saved.</param>
        /// <param name="error">Represents any error blocking saving.</param>
        public override void IsOkToSave(ref bool result, ref StringBuilder error)
        {
            // This repeats the indexer check, so an invalid separator stops the save even if the
            // error was never shown in the UI.
            if (!AddToLibraryViewModel.CheckNameOk(FormatSeparator, null, true, true))
            {
                result = false;
                error.AppendLine(Resources.SeparatorInvalidCharacters);
            }
        }
        public override void LanguageChanged()
        {
            // The unit culture is refreshed before the date and time formats are rebuilt, so the
            // rebuilt formats use the new language.
            Racelogic.DataSource.UnitsGlobal.RefreshCulture();
            GetDateTimeFormats();
        }
        public override void Reset()
        {
            base.Reset();
        }
    }
}
