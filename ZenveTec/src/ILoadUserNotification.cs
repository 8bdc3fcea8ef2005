namespace ZenveTec
{
    using System.Windows;
    using Racelogic.Core;
    using Racelogic.WPF.Controls;
    using Racelogic.WPF.Utilities;
    using ZenveTec.Properties;

    /// <summary>
    /// Defines how the user can be notified of a load error. 
    /// </summary>
    internal interface ILoadUserNotification
    {
        /// <summary>
        /// Provides a way to notify the user of an error when loading a configuration file.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The message title.</param>
        void Show(string message, string caption = null);
    }
}
