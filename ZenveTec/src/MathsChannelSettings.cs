/*
 * Edits the list of maths-channel equations through commands bound to a view. Selecting an
 * equation puts a clone into ChannelToEdit, so edits stay off the list until Ok puts a fresh copy
 * into the same slot and repoints scene elements that used the old object. Cancel drops the clone,
 * or drops the unsaved new entry. Test evaluates the edited expression with values typed into a
 * MathsChannelTestValues dialog, expanding references to other equations. IsOkToSave checks
 * referenced CAN, OBD and equation names before saving, and the class answers messenger queries
 * about whether a signal name is already taken by an equation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Racelogic.Utilities.Win;
using Racelogic.Core;
using Racelogic.Core.Win;
using System.Windows.Input;
using System.Text;
using System.Windows;
using Racelogic.WPF.Controls;
using Microsoft.Win32;
using Racelogic.DataSource;
using Racelogic.MathsChannel;
using System.CodeDom.Compiler;
using VBoxVideo.Shared.Messages;
using ActiproSoftware.Windows.Controls;
using System.Windows.Threading;
using System.Text.Json;
using CommunityToolkit.Mvvm.Messaging;
using ZenveTec.Settings;

namespace ZenveTec
{
    public class MathsChannelSettings : BasePropertyChanged, IRecipient<VerifyIsSignalNameOkRequestMessage>, IRecipient<ValidateSignalNamePropertyMessage>
    {
        #region Properties

        /// <summary>
        /// Working copy of the selected equation; null when nothing is being edited.
        /// </summary>
        private MathsChannelEquation channelToEdit;
        public MathsChannelEquation ChannelToEdit
        {
            get
            {
                return channelToEdit;
            }
            private set
            {
                // The outgoing copy loses its VciBins before it is replaced. Each incoming copy
                // gets bins computed from the SceneCanvas resource and the selected product, so
                // only the current copy holds them.
                if (channelToEdit != null)
                {
                    channelToEdit.VciBins = null;
                }

                channelToEdit = value;

                if (channelToEdit != null)
                {
                    SceneCanvas canvasSettings = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
                    channelToEdit.VciBins = ZenveTec.Settings.FileRoutines.Save.GetVciBins(canvasSettings, null, UserSettings.SelectedProduct);
                }

                RaisePropertyChanged(nameof(ChannelToEdit));
                // Command CanExecute results depend on ChannelToEdit, so WPF is asked to requery
                // them.
                CommandManager.InvalidateRequerySuggested();
            }
        }
        public ICommand Cancel { get; private set; }
        public ICommand Delete { get; private set; }
        public ObservableCollection<MathsChannelEquation> Equations { get; private set; }
        public ChannelSelections StandardChannels { get; private set; }
        public ICommand Ok { get; private set; }
        public ICommand New { get; private set; }

        private MathsChannelEquation selectedEquation;
        public MathsChannelEquation SelectedEquation
        {
            get { return selectedEquation; }
            set
            {
                // Assigning the equation that is already selected does nothing, so the current
                // edit copy and its edits are kept.
                if (value != selectedEquation)
                {
                    selectedEquation = value;
                    RaisePropertyChanged(nameof(SelectedEquation));

                    if (ChannelToEdit != null)
                    {
                        // The copy being abandoned has its changed flag cleared before it is
                        // dropped.
                        ChannelToEdit.ClearHasChanged();
                    }

                    // A clone is edited rather than the list item, so edits reach Equations only
                    // through Ok.
                    ChannelToEdit = value == null ? null : (MathsChannelEquation)value.Clone();
                }
            }
        }

        public ICommand Test { get; private set; }

        private object selectedFunction;
        public object SelectedFunction
        {
            get
            {
                return selectedFunction;
            }
            set
            {
                selectedFunction = value;
                RaisePropertyChanged(nameof(SelectedFunction));
            }
        }

        private int selectedIndex;
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                selectedIndex = value;
                RaisePropertyChanged(nameof(SelectedIndex));
            }
        }

        #endregion
        #region Variables

        private bool hasChanged;
        internal bool HasChanged
        {
            get
            {
                // True as soon as any equation reports changes; otherwise falls back to the stored
                // flag, which ClearHasChanged resets.
                foreach (MathsChannelEquation m in Equations.Where(m => m.HasChanged))
                {
                    return true;
                }
                return hasChanged;
            }
            private set
            {
                hasChanged = value;
            }
        }

        private bool SuppressChangedMessage { get; set; }

        private bool SuppressMathsChannelContainsErrorMessage { get; set; }

        /// <summary>
        /// While true, collection changes still raise the Equations property change but not
        /// OnHasChanged; Reset and ExecuteOk set it around their bulk edits.
        /// </summary>
        private bool SuppressRaiseOnChange { get; set; }

        /// <summary>
        /// The equation added by New that has not yet been accepted with Ok; while it is set New is
        /// disabled, and Cancel deletes it instead of just deselecting.
        /// </summary>
        private MathsChannelEquation newEquation;

        #endregion

        #region Constructor

        public MathsChannelSettings()
        {
            Equations = new ObservableCollection<MathsChannelEquation>();
            // Every add, remove or clear raises a property change for Equations and, unless
            // suppressed, OnHasChanged.
            Equations.CollectionChanged += delegate
            {
                RaisePropertyChanged(nameof(Equations));
                if (!SuppressRaiseOnChange)
                {
                    OnHasChanged?.Invoke(this, new HasChangedEventArgs(nameof(Equations), Equations.ToString()));
                }
            };

            New = new RacelogicCommand(ExecuteAdd, CanAdd);
            Cancel = new RacelogicCommand(ExecuteCancel, CanCancel);
            Delete = new RacelogicCommand(ExecuteDelete, CanDelete);
            Ok = new RacelogicCommand(ExecuteOk, CanExecuteOk);
            // Test shares Ok's CanExecute, so both need an edit copy that has no error.
            Test = new RacelogicCommand(ExecuteTest, CanExecuteOk);

            StandardChannels = new ChannelSelections();

            // Values are visited in enum order and only the five listed types add a channel; any
            // other value adds nothing.
            foreach (GpsParameterSourceType type in Enum.GetValues(typeof(GpsParameterSourceType)).Cast<GpsParameterSourceType>())
            {
                switch (type)
                {
                    case GpsParameterSourceType.UtcTime: StandardChannels.Add(new ChannelSelection(VBoxChannel.Timestamp)); break;
                    case GpsParameterSourceType.Speed: StandardChannels.Add(new ChannelSelection(VBoxChannel.Speed_Horizontal)); break;
                    case GpsParameterSourceType.LongitudinalAcceleration: StandardChannels.Add(new ChannelSelection(VBoxChannel.Acceleration_Longitudinal)); break;
                    case GpsParameterSourceType.LateralAcceleration: StandardChannels.Add(new ChannelSelection(VBoxChannel.Acceleration_Lateral)); break;
                    case GpsParameterSourceType.Height: StandardChannels.Add(new ChannelSelection(VBoxChannel.Height)); break;
                }
            }


            // Registers both Receive handlers; the default WeakReferenceMessenger holds the
            // recipient weakly, so registration alone does not keep this object alive.
            WeakReferenceMessenger.Default.RegisterAll(this);
        }

        #endregion

        #region Functions

        internal void AddSelectedFunction(string function)
        {
            int selectionStart = selectedIndex;
        }

        /// <summary>
        /// Clears the list-level flag and each equation's own flag; HasChanged reads false only
        /// after both are cleared.
        /// </summary>
        internal void ClearHasChanged()
        {
            HasChanged = false;
            foreach (MathsChannelEquation p in Equations)
            {
                p.ClearHasChanged();
            }
        }

        /// <summary>
        /// Returns true when Equations is null or every equation passes IsEquationOkToSave.
        /// Otherwise it shows one message box on the main window's dispatcher, with a heading
        /// followed by the name of each failing equation.
        /// </summary>
        internal bool IsOkToSave()
        {
            bool returnValue = true;

            if (Equations != null)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(Properties.Resources.MathsChannelErrors);
                sb.AppendLine();

                foreach (MathsChannelEquation equation in Equations.Where(e => IsEquationOkToSave(e) == false))
                {
                    returnValue = false;
                    sb.AppendLine(equation.Name);
                }

                if (returnValue == false)
                {
                    Application.Current.MainWindow.Dispatcher.Invoke(() => ThemedMessageBox.Show(Application.Current.MainWindow, sb.ToString()));
                }
            }

            return returnValue;
        }

        internal void Reset()
        {
            // SelectedEquation is cleared first so the edit copy goes to null, and the suppression
            // keeps the Clear from raising OnHasChanged.
            SuppressRaiseOnChange = true;
            SelectedEquation = null;
            newEquation = null;
            Equations.Clear();
            ClearHasChanged();
            SuppressRaiseOnChange = false;
        }

        /// <summary>
        /// Reassigns the edit copy so that its setter runs again. Setting null strips VciBins from
        /// the current copy, then a fresh clone gets newly computed bins and a property change is
        /// raised.
        /// </summary>
        internal void UpdateChannelToEdit()
        {
            if (ChannelToEdit != null)
            {
                MathsChannelEquation temp = (MathsChannelEquation)ChannelToEdit.Clone();
                ChannelToEdit = null;
                ChannelToEdit = (MathsChannelEquation)temp.Clone();
                temp = null;
            }
        }

        #endregion

        #region Commands

        private bool CanAdd(object param)
        {
            // New is blocked while an unaccepted new equation exists or while the edit copy has
            // unsaved changes.
            return newEquation == null && (channelToEdit == null || !channelToEdit.HasChanged);
        }

        private bool CanCancel(object param)
        {
            return ChannelToEdit != null;
        }

        private bool CanDelete(object param)
        {
            return param is MathsChannelEquation;
        }

        private bool CanExecuteOk(object param)
        {
            return channelToEdit != null && !channelToEdit.HasError;
        }

        /// <summary>
        /// Walks elements that name another equation, matched as "add_" plus the equation name with
        /// spaces and hyphens turned into underscores, so "Brake Bias-1" matches
        /// "add_Brake_Bias_1". Each match is evaluated with the values gathered so far, and the
        /// result is stored under the element's InsertText. Equations that themselves use maths
        /// channels are expanded first, so their inner results are already in testParameters. Any
        /// exception from evaluating or adding is written to the edit copy's ExpressionError
        /// instead of propagating.
        /// </summary>
        private void CheckForMathsChannelElements(ReadOnlyCollection<ExpressionElement> elements, List<TestParameter> testValues, Dictionary<string, object> testParameters, MathsChannelSettings mcs)
        {
            foreach (ExpressionElement element in elements.Where(i => i.InsertText.StartsWith("add_")))
            {
                foreach (MathsChannelEquation equation in mcs.Equations.Where(m => string.Equals(element.InsertText, "add_" + m.Name.Replace(" ", "_").Replace("-", "_"))))
                {
                    if (equation.ContainsMathsChannel)
                    {
                        CheckForMathsChannelElements(equation.ElementsUsed, testValues, testParameters, mcs);
                        ExpressionEvaluator ee = new ExpressionEvaluator(equation.EnglishFormattedExpression, true);
                        try
                        {
                            object value = ee.Evaluate(testParameters);
                            testParameters.Add(element.InsertText, value);
                        }
                        catch (Exception e)
                        {
                            channelToEdit.ExpressionError = e.Message;
                        }
                    }
                    else
                    {
                        ExpressionEvaluator ee = new ExpressionEvaluator(equation.EnglishFormattedExpression, true);
                        try
                        {
                            object value = ee.Evaluate(testParameters);
                            testParameters.Add(element.InsertText, value);
                        }
                        catch (Exception e)
                        {
                            channelToEdit.ExpressionError = e.Message;
                        }
                    }
                }
            }
        }

        private void ExecuteAdd(object param)
        {
            // The default name is formatted with Count + 1, so with two equations present the new
            // one gets the number 3.
            newEquation = new MathsChannelEquation(string.Format(Properties.Resources.MathsChannel, Equations.Count + 1), string.Empty);
            Equations.Add(newEquation);
            // Setting newEquation disables New until Ok or Cancel clears it, and selecting the
            // equation creates its edit copy.
            SelectedEquation = newEquation;
        }

        private void ExecuteCancel(object param)
        {
            // An unaccepted new equation is removed from the list entirely; any other selection is
            // just dropped, discarding the edit copy.
            if (SelectedEquation == newEquation)
            {
                newEquation = null;
                Delete.Execute(selectedEquation);
                return;
            }
            SelectedEquation = null;
        }

        private void ExecuteDelete(object param)
        {
            // Clears the pending-new marker so New can be enabled again.
            if (param == newEquation)
            {
                newEquation = null;
            }

            Equations.Remove(param as MathsChannelEquation);

            // Rebuilds the edit copy after the list has changed.
            if (ChannelToEdit != null)
            {
                UpdateChannelToEdit();
            }
        }

        private void ExecuteOk(object param)
        {
            SuppressRaiseOnChange = true;
            // Ok saves into a brand-new equation object rather than into the selected one; that
            // object then replaces the old one in the list at the same index.
            MathsChannelEquation tempEquation = new MathsChannelEquation();
            channelToEdit.ForceCheckError = true;
            tempEquation.Copy(ChannelToEdit);
            // Read before anything below clears the flags; it decides whether one OnHasChanged is
            // raised at the end.
            bool hasChanged = ChannelToEdit.HasChanged;

            int currentEquationIndex = Equations.IndexOf(SelectedEquation);

            SuppressChangedMessage = true;

            List<Element> elements = new List<Element>();

            // Scene elements bound to the old equation are gathered while SelectedEquation still
            // points at it; after the swap they are pointed at tempEquation.
            foreach (Element element in ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.Where(e => e.Parameter.ParameterSource == ParameterSourceType.MathsChannel && e.Parameter.Parameter is MathsChannelEquation && SelectedEquation.Equals(e.Parameter.Parameter)))
            {
                elements.Add(element);
            }

            // Deselecting drops the edit copy before the list is modified.
            SelectedEquation = null;

            // Removing and inserting at the same index keeps the list order, and
            // SuppressRaiseOnChange keeps these two changes from raising OnHasChanged.
            Equations.RemoveAt(currentEquationIndex);
            Equations.Insert(currentEquationIndex, tempEquation);
            foreach (Element e in elements)
            {
                e.IsInitialising = true;
                e.Parameter.Parameter = tempEquation;
                e.IsInitialising = false;
            }

            SuppressChangedMessage = false;
            
            if (channelToEdit != null)
            {
                channelToEdit.ClearHasChanged();
            }

            newEquation = null;
            // Reselects the saved equation, which creates a new edit copy from it.
            SelectedEquation = Equations[currentEquationIndex];

            if (hasChanged)
            {
                // A single change notification stands in for the ones suppressed during the swap.
                OnHasChanged?.Invoke(this, new HasChangedEventArgs(nameof(Equations), Equations.ToString()));
            }

            SuppressRaiseOnChange = false;
        }

        /// <summary>
        /// Evaluates the edit copy's expression. When the expression uses any elements, a
        /// MathsChannelTestValues dialog asks for their values, and nothing is evaluated unless the
        /// dialog returns true. Values are keyed by each parameter's Text, which is the element's
        /// InsertText. With no elements the expression is evaluated against an empty dictionary.
        /// The result is shown in a message box, and an evaluation error goes to ExpressionError.
        /// </summary>
        private void ExecuteTest(object param)
        {
            bool showHelp = true;
            ExpressionEvaluator ee = new ExpressionEvaluator(channelToEdit.EnglishFormattedExpression, false);
            Dictionary<string, object> testParameters = new Dictionary<string, object>();

            channelToEdit.ForceCheckError = true;

            if (channelToEdit.ElementsUsed != null && channelToEdit.ElementsUsed.Count > 0)
            {
                MathsChannelTestValues mctv = new MathsChannelTestValues(channelToEdit.ElementsUsed);
                mctv.Owner = Application.Current.MainWindow;
                showHelp = mctv.ShowDialog().Value;

                if (showHelp)
                {
                    foreach (TestParameter testParameter in mctv.TestParameters)
                    {
                        testParameters.Add(testParameter.Text, testParameter.Value);
                    }

                    if (channelToEdit.ContainsMathsChannel)
                    {
                        // References to other equations are resolved against the
                        // MathsChannelSettings application resource.
                        CheckForMathsChannelElements(channelToEdit.ElementsUsed, mctv.TestParameters, testParameters, (MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"]);
                    }
                }
            }

            if (showHelp)
            {
                try
                {
                    object value = ee.Evaluate(testParameters);

                    Application.Current.Dispatcher.Invoke(() => ThemedMessageBox.Show(Application.Current.MainWindow, string.Format(Properties.Resources.Result, value)));
                }
                catch (Exception e)
                {
                    channelToEdit.ExpressionError = e.Message;
                }
            }
        }

        #endregion

        #region Checking Functions

        /// <summary>
        /// Every CAN element must name a signal from CAN settings (also CanSettings2 on HD1), OBD
        /// settings or another equation; a null element list fails. Checking stops at the first
        /// failure.
        /// </summary>
        private bool IsEquationOkToSave(MathsChannelEquation equation)
        {
            bool isEquationOk = true;
            if (equation.ElementsUsed != null)
            {
                foreach (ExpressionElement element in equation.ElementsUsed)
                {
                    if (isEquationOk)
                    {
                        //Check for can elements
                        if (element.Type == ExpressionElementType.CanSignalStandard)
                        {
                            isEquationOk = false;

                            // CAN names match with spaces turned into underscores on both sides,
                            // so "Oil Temp" matches "Oil_Temp".
                            foreach (CanSignal signal in ((CanSettings)Application.Current.Resources["CanSettings"]).Signals.Where(c => string.Equals(c.Name.Replace(' ', '_'), element.ChannelName.Replace(' ', '_'))))
                            {
                                isEquationOk = true;
                                break;
                            }

                            if (!isEquationOk)
                            {
                                // Only the HD1 product also searches the second CAN settings
                                // resource.
                                if (UserSettings.SelectedProduct == ProductType.HD1)
                                {
                                    foreach (CanSignal signal in ((CanSettings)Application.Current.Resources["CanSettings2"]).Signals.Where(c => string.Equals(c.Name.Replace(' ', '_'), element.ChannelName.Replace(' ', '_'))))
                                    {
                                        isEquationOk = true;
                                        break;
                                    }
                                }
                                if (!isEquationOk)
                                {
                                    // For OBD names, spaces are replaced only on the signal side;
                                    // equation names below are compared unchanged.
                                    foreach (ObdSignal signal in ((ObdSettings)Application.Current.Resources["ObdSettings"]).Signals.Where(o => string.Equals(o.ToString().Replace(' ', '_'), element.ChannelName)))
                                    {
                                        isEquationOk = true;
                                        break;
                                    }
                                    if (!isEquationOk)
                                    {
                                        // The equation itself is excluded, so an equation cannot
                                        // satisfy its own reference.
                                        foreach (MathsChannelEquation temp in Equations.Where(m => m != equation))
                                        {
                                            if (string.Equals(temp.Name, element.ChannelName))
                                            {
                                                isEquationOk = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Once a check has failed, the remaining elements are not examined.
                        break;
                    }
                }
            }
            else
            {
                isEquationOk = false;
            }

            return isEquationOk;
        }

        #endregion

        #region Messaging
        /// <summary>
        /// Replies with a single tuple: true with empty text when no equation has exactly this name
        /// (case-sensitive ordinal compare), otherwise false with the name-in-use text.
        /// </summary>
        public void Receive(VerifyIsSignalNameOkRequestMessage message)
        {
            bool returnValue = true;
            foreach (MathsChannelEquation equation in Equations.Where(m => string.Equals(m.Name, message.Name)))
            {
                returnValue = false;
                break;
            }
            
            message.Reply(new List<(bool, string)>
            {
                (returnValue, returnValue ? "" : Properties.Resources.NameAlreadyUsedByMathsChannel),
            });
        }
        /// <summary>
        /// Does the same lookup but replies in a different shape: the name-in-use text when an
        /// equation already has this name, and an empty string otherwise.
        /// </summary>
        public void Receive(ValidateSignalNamePropertyMessage message)
        {
            bool returnValue = false;
            foreach (MathsChannelEquation equation in Equations.Where(m => string.Equals(m.Name, message.Name)))
            {
                returnValue = true;
                break;
            }
            message.Reply(returnValue ? Properties.Resources.NameAlreadyUsedByMathsChannel : "");
        }
        #endregion

        #region ISettings

        public Guid HasChangedIdentifier
        {
            get
            {
                // A new Guid is parsed on each call, always from the same constant, so every call
                // returns an equal value.
                return new Guid("{7286B28D-E834-4516-954C-90E331688537}");
            }
        }

        /// <summary>
        /// Raised from the collection handler unless suppressed, and once from Ok when the accepted
        /// copy had changes.
        /// </summary>
        public event EventHandler<HasChangedEventArgs> OnHasChanged;
        #endregion
    }
}
