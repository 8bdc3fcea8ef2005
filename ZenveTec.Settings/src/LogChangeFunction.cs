using System.Diagnostics.CodeAnalysis;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Advanced logging function that selects which built in function of the unit to use when true expression is met
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "These are converted into constant observable strings in XML. If these are changed, the modifications will propogate through to the factory configurations.")]
    public enum LogChangeFunction
    { 
        /// <summary>
        /// Toggles the logging state
        /// </summary>
        log_state, 

        /// <summary>
        /// Ensure the system is in start state.
        /// </summary>
        log_start, 

        /// <summary>
        /// Ensure the system is in stop state.
        /// </summary>
        log_stop,
        
        /// <summary>
        /// Forces a power-on restart where all variable names are new
        /// </summary>
        coldstart,

        /// <summary>
        /// Do not change state, just give a beep
        /// </summary>
        beep, 

        /// <summary>
        /// Set up log events to change state 
        /// </summary>
        syslog
    }
}
