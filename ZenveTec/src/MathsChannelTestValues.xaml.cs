/*
 * A dialog that collects one numeric test value per input of a maths-channel expression, each
 * value starting at 1. The element constructor flattens the element list. A reference to another
 * equation in the MathsChannelSettings application resource is replaced by that equation's own
 * inputs, recursively. Any other element becomes a parameter unless one with the same display name
 * already exists. The OK command sets DialogResult to true, which ends ShowDialog with true, and
 * the caller then reads TestParameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Racelogic.Core.Win;
using System.Windows.Input;
using Racelogic.WPF.Controls;
using System.Linq;
using System.Collections.ObjectModel;
using ActiproSoftware.Windows.Themes;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MathsChannelTestValues.xaml
    /// </summary>
    public partial class MathsChannelTestValues : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }

        public ICommand OK { get; private set; }
        public List<TestParameter> TestParameters { get; set; }

        MathsChannelSettings mcs { get; set; }

        /// <summary>
        /// Holds the InsertText of each equation on the current expansion path; entries are removed
        /// on the way back out, so the same equation can be expanded again in a separate branch.
        /// </summary>
        private readonly HashSet<string> expandingChannels = new HashSet<string>();

        public MathsChannelTestValues()
        {
            InitializeComponent();
            WindowChrome.SetChrome(this, new WindowChrome());
        }

        public MathsChannelTestValues(ReadOnlyCollection<ExpressionElement> elements)
        {
            // mcs must be set before GetTestParameters, which looks up referenced equations in it.
            mcs = (MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"];
            if(elements != null && elements.Count > 0)
            {
                // TestParameters stays null when elements is null or empty.
                TestParameters = new List<TestParameter>();

                GetTestParameters(elements, TestParameters);
            }

            // OK is assigned before InitializeComponent, and the property raises no change
            // notification.
            OK = new RacelogicCommand(ExecuteOk, CanExecuteOK);
            InitializeComponent();
        }

        private bool CanExecuteOK(object param)
        {
            return true;
        }

        private void ExecuteOk(object param)
        {
                DialogResult = true;
        }

        private void GetTestParameters(ReadOnlyCollection<ExpressionElement> elements, List<TestParameter> testParameters)
        {
            foreach (ExpressionElement element in elements)
            {
                if (element.InsertText.StartsWith("add_"))
                {
                    bool found = false;
                    // A channel already being expanded is skipped, so formulas that reference
                    // each other do not recurse without end.
                    foreach (MathsChannelEquation equation in mcs.Equations.Where(m => string.Equals(element.InsertText, "add_" + m.Name.Replace(" ", "_").Replace("-", "_"))))
                    {
                        found = true;
                        // A matched equation with no elements contributes no parameters.
                        if (equation.ElementsUsed != null && equation.ElementsUsed.Count > 0 && expandingChannels.Add(element.InsertText))
                        {
                            GetTestParameters(equation.ElementsUsed, testParameters);
                            expandingChannels.Remove(element.InsertText);
                        }
                    }
                    // A name starting with "add_" that matches no equation is treated as a plain
                    // input.
                    if (found == false)
                    {
                        AddTestParameter(element, TestParameters);
                    }
                }
                else
                {
                    AddTestParameter(element, TestParameters);
                }
            }
        }

        private void AddTestParameter(ExpressionElement element, List<TestParameter> testParameters)
        {
            bool found = false;
            // Duplicates are detected by display name, so an input used by several equations
            // appears only once.
            foreach (TestParameter testParameter in testParameters.Where(t => string.Equals(element.Display, t.Name)))
            {
                found = true;
                break;
            }
            if (found == false)
            {
                testParameters.Add(new TestParameter(element.Display, element.InsertText, 1));
            }
        }
    }

    /// <summary>
    /// One named input: Name is for display, Text is the key used in the evaluation dictionary, and
    /// Value is the user's entry.
    /// </summary>
    public class TestParameter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }

        public string Name { get; private set; }
        public double Value { get; set; }
        internal string Text { get; private set; }

        public TestParameter(string name, string text, double value)
        {
            this.Name = name;
            this.Text = text;
            this.Value = value;
        }
    }
}
