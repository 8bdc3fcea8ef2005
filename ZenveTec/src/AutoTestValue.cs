/*
 * Drives automatic test-value updates for every scene element that implements
 * ISupportsAutoTestValue. One static one-shot timer fires about 30 times a second. Its handler
 * runs on a thread pool thread and collects the active elements on the UI dispatcher. It then
 * counts down each element's TimeToUpdate and, when that runs out, either runs the element's
 * custom action or steps each of its MinMaxTestValue ranges, again on the dispatcher. IsEnabled
 * switches everything on or off. IsProcessing keeps an element reading as active while an update
 * is running, so DeactivateAllElements can wait for running updates to finish.
 */
using Racelogic.Utilities;
using Racelogic.Utilities.Win;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace ZenveTec
{
    public class AutoTestValue : BasePropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Update callback for elements that work out their own test value. When set, the timer
        /// runs it instead of stepping Ranges. Only the first constructor sets it, so instances
        /// built from ranges leave it null.
        /// </summary>
        internal readonly Action CustomAutoUpdateTestValue;

        /// <param name="requiredUpdateRateMilliseconds">The time in millisecond that the element has to wait to update it's testvalue.</param>
        internal AutoTestValue(Action customAutoUpdateTestValue, int requiredUpdateRateMilliseconds = 0)
        {
            CustomAutoUpdateTestValue = customAutoUpdateTestValue;
            RequiredUpdateRateMilliSeconds = requiredUpdateRateMilliseconds;
            // The countdown starts at the full rate, so the first update waits one whole period. A
            // rate of 0 makes the element due on the first tick.
            TimeToUpdate = requiredUpdateRateMilliseconds;
        }

        /// <summary>
        /// Each range in the list is stepped on every due tick, and GenerateRandomValue and
        /// WorkingRangePercentage are passed to each step.
        /// </summary>
        internal AutoTestValue(List<MinMaxTestValue> ranges, int requiredUpdateRateMilliseconds = 0, bool generateRandomValue = false, double workingRangePercentage = 100)
        {
            Ranges = ranges;
            RequiredUpdateRateMilliSeconds = requiredUpdateRateMilliseconds;
            TimeToUpdate = requiredUpdateRateMilliseconds;
            GenerateRandomValue = generateRandomValue;
            WorkingRangePercentage = workingRangePercentage;
        }

        #endregion

        #region Variables

        private bool isActive = false;
        /// <summary>
        /// Static, so one switch and one timer serve every element in the scene.
        /// </summary>
        private static bool isEnabled = false;
        private bool isProcessing = false;

        /// <summary>
        /// Checked between elements, between ranges and before the timer is restarted. While it is
        /// true, the current pass ends early and the timer stays stopped.
        /// </summary>
        private static bool IsStopRequested { get; set; } = false;

        private readonly bool GenerateRandomValue;

        /// <summary>
        /// About 33.33 ms. It is read once, when the static constructor builds the timer.
        /// </summary>
        public static double Interval_ms = 1000d / 30d; //30Hz
        /// <summary>
        /// Guards the writes to isActive and isProcessing; the IsActive getter reads both without
        /// taking it.
        /// </summary>
        private readonly object IsActiveLock = new object();

        internal static Random InitialTestValueGenerator = new Random();
        private static Random RandomDelay = new Random();

        private readonly List<MinMaxTestValue> Ranges;
        private readonly int RequiredUpdateRateMilliSeconds;
        private static Timer UpdateTimer;

        private readonly double WorkingRangePercentage;

        #endregion

        #region Properties

        internal bool IsActive
        {
            // Stays true while an update is still running even after Deactivate has cleared
            // isActive, which is what DeactivateAllElements polls for.
            get { return isActive || IsProcessing; }

            set
            {
                lock (IsActiveLock)
                {
                    isActive = value;
                    RaisePropertyChanged(nameof(IsActive));
                }
            }
        }

        internal static bool IsEnabled
        {
            get { return isEnabled; }
            // The setter runs its side effects even when the value is unchanged: true activates
            // elements and starts the timer, false stops the timer and deactivates them.
            set
            {
                isEnabled = value;
                if (value)
                {
                    ActivateAllElements();
                }
                else
                {
                    DeactivateAllElements();
                }
            }
        }

        /// <summary>
        /// This is used to stop a new element being added to the update list while a current element update is processed.
        /// This is because a new element update might update the element before the current element has finished updating.
        /// This would result in the new element update failing as an element cannot be updated concurrently.
        /// </summary>
        private bool IsProcessing
        {
            get { return isProcessing; }

            set
            {
                lock (IsActiveLock)
                {
                    isProcessing = value;
                }
            }
        }

        /// <summary>
        /// Resolved from application resources during static initialisation, so the SceneCanvas
        /// resource must exist before this class is first used.
        /// </summary>
        private static SceneCanvas Scene { get; } = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]);

        /// <summary>
        /// Milliseconds left before the next update, reduced by the timer interval on each tick. A
        /// 100 ms rate loses about 33.3 ms per tick, so the update comes after roughly three ticks
        /// and the countdown is refilled to 100.
        /// </summary>
        private double TimeToUpdate { get; set; }

        #endregion

        #region Methods

        static AutoTestValue()
        {
            // The timer must exist before IsEnabled is assigned below, because that setter starts
            // or stops it. AutoReset is false, so each tick fires once and the handler restarts
            // it, and ticks never overlap.
            UpdateTimer = new Timer(Interval_ms) { AutoReset = false };
            UpdateTimer.Elapsed += UpdateTimer_Elapsed;
            IsEnabled = ((UserSettings)Application.Current.Resources["UserSettings"]).AutoUpdateElements;
        }

        internal static void ActivateAllElements()
        {
            var autoTestValueElements = new List<ISupportsAutoTestValue>();

            // Elements that are currently selected are not activated.
            foreach (var element in Scene.AvailableElements.Where(e => !e.IsSelected && e is ISupportsAutoTestValue))
            {
                autoTestValueElements.Add(element as ISupportsAutoTestValue);
            }

            foreach (var item in autoTestValueElements)
            {
                item.AutomaticTestValue.Activate();
            }

            UpdateTimer.Start();
        }

        internal static async void DeactivateAllElements()
        {
            // Stopped first so that no new tick picks up elements while they are being
            // deactivated.
            UpdateTimer.Stop();

            var activeElements = new List<ISupportsAutoTestValue>();
            foreach (var element in Scene.AvailableElements.Where(e => e is ISupportsAutoTestValue elm && elm.AutomaticTestValue.IsActive))
            {
                activeElements.Add(element as ISupportsAutoTestValue);
                activeElements.Last().AutomaticTestValue.Deactivate();
                activeElements.Last().ResetTestValue(true);
            }

            // An update already running on the dispatcher keeps IsActive true through
            // IsProcessing, so this loop polls every 1 ms until all of them report inactive. Being
            // async void, the method returns to its caller at the await, so that caller does not
            // block on the wait.
            await Task.Run(new Action(() =>
            {
                bool waiting = true;

                while (waiting)
                {
                    waiting = false;

                    foreach (var elm in activeElements.Where(e => e.AutomaticTestValue.IsActive))
                    {
                        waiting = true;
                        Thread.Sleep(1);
                    }
                }
            }));
        }

        private bool StopRequested { get; set; } = false;

        /// <summary>
        /// Runs on a thread pool thread. Scene objects are read and changed only inside synchronous
        /// Dispatcher.Invoke calls. With no Application or dispatcher those calls are skipped, the
        /// list stays empty and the pass does nothing.
        /// </summary>
        private static void UpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                var elementsToUpdate = new List<ISupportsAutoTestValue>();
                Application.Current?.Dispatcher?.Invoke(new(() =>
                {
                    foreach (var item in Scene.AvailableElements.Where(elm => elm is ISupportsAutoTestValue && ((ISupportsAutoTestValue)elm).AutomaticTestValue.IsActive))
                    {
                        elementsToUpdate.Add((ISupportsAutoTestValue)item);
                    }
                }));

                for (int i = 0; i < elementsToUpdate.Count; i++)
                {
                    if (IsStopRequested)
                    {
                        break;
                    }
                    // A zero rate is never counted down, so TimeToUpdate stays at 0 and the
                    // element is due on every tick. Any other rate is reduced by the nominal
                    // interval, not by measured time.
                    if (elementsToUpdate[i].AutomaticTestValue.RequiredUpdateRateMilliSeconds != 0)
                    {
                        elementsToUpdate[i].AutomaticTestValue.TimeToUpdate -= UpdateTimer.Interval;
                    }
                    if (elementsToUpdate[i].AutomaticTestValue.TimeToUpdate <= 0)
                    {
                        // The countdown is refilled before the update. A custom action takes
                        // precedence over Ranges.
                        elementsToUpdate[i].AutomaticTestValue.TimeToUpdate = elementsToUpdate[i].AutomaticTestValue.RequiredUpdateRateMilliSeconds;

                        var customAction = elementsToUpdate[i].AutomaticTestValue.CustomAutoUpdateTestValue;

                        if (customAction != null)
                        {
                            // Invoke is synchronous, so the captured index i still refers to this
                            // element when the lambda runs. IsProcessing brackets the call so that
                            // IsActive stays true for its whole length.
                            Application.Current?.Dispatcher?.Invoke(new(() =>
                            {
                                elementsToUpdate[i].AutomaticTestValue.IsProcessing = true;
                                customAction();
                                elementsToUpdate[i].AutomaticTestValue.IsProcessing = false;
                            }));
                        }
                        else if (elementsToUpdate[i].AutomaticTestValue.Ranges != null)
                        {
                            foreach (var range in elementsToUpdate[i].AutomaticTestValue.Ranges)
                            {
                                if (IsStopRequested)
                                {
                                    break;
                                }
                                // Each range is stepped in its own dispatcher call, and
                                // IsStopRequested is checked before each one.
                                Application.Current?.Dispatcher?.Invoke(new(() =>
                                {
                                    elementsToUpdate[i].AutomaticTestValue.IsProcessing = true;
                                    range.UpdateTestValue(elementsToUpdate[i].AutomaticTestValue.GenerateRandomValue, elementsToUpdate[i].AutomaticTestValue.WorkingRangePercentage);
                                    elementsToUpdate[i].AutomaticTestValue.IsProcessing = false;
                                }));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the current pass and is logged, and the finally block still
                // restarts the timer.
                RLLogger.GetLogger().LogException(ex);
            }
            finally
            {
                // The timer restarts only after the whole pass, so the real spacing between passes
                // is the interval plus the time the pass took.
                if (!IsStopRequested)
                {
                    ((Timer)sender).Start();
                }
            }
        }

        internal void Activate()
        {
            IsActive = true;
        }

        internal void Deactivate()
        {
            IsActive = false;
            // The countdown is refilled so that the next activation waits a full period; Activate
            // leaves TimeToUpdate as it is.
            TimeToUpdate = RequiredUpdateRateMilliSeconds;
        }

        #endregion
    }
}
