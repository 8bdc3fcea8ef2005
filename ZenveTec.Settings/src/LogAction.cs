using System.Diagnostics.CodeAnalysis;
using Racelogic.Core;
using ZenveTec.Settings.Properties;

namespace ZenveTec.Settings
{
    /// <summary>
    /// The action the unit should take when an advanced logging event's conditional has been met
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:Field names must not contain underscore", Justification = "Reviewed. Suppression is OK here.")]
    public enum LogAction
    {
        /// <summary>
        /// Do nothing.
        /// </summary>
        [LocalizableDescription("Dash", typeof(Hd2NotTranslated))]
        None = 0,

        /// <summary>
        /// Start logging
        /// </summary>
        [LocalizableDescription("StartLogging", typeof(Hd2NotTranslated))]
        Start = 1,

        /// <summary>
        /// Stop logging
        /// </summary>
        [LocalizableDescription("StopLogging", typeof(Hd2NotTranslated))]
        Stop = 2
    }
}
