namespace ZenveTec
{
    using System.Windows;
    using Racelogic.WPF.Controls;
    using ZenveTec.Properties;

    /// <summary>
    /// Defines how the user can be notified of a save error. 
    /// </summary>
    internal interface ISaveUserNotification
    {
        /// <summary>
        /// Provides a way to notify the user of an error when saving a configuration file.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The message title.</param>
        void Show(string message, string caption = null);
    }
}
