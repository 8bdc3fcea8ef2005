/*
 * Builds the list of maths-channel functions and operators shown in a list box. Each
 * MathsChannelFunction fills its display text, description and usage template once, in its
 * constructor, by reading the enum member's name, a resource string from the maths library's
 * assembly and an attribute on the member. Double-clicking an entry passes its usage template to
 * the MathsChannelSettings object held in application resources, which the other maths-channel
 * views also write to.
 */
namespace ZenveTec
{
    using System;
    using System.Linq;
    using System.Resources;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Racelogic.MathsChannel;
    using ZenveTec.Settings;

    /// <summary>
    /// Interaction logic for MathsChannelFunctionsView.xaml
    /// </summary>
    public partial class MathsChannelFunctionsView : UserControl
    {
        public MathsChannelFunctionsView()
        {
            InitializeComponent();
            // Every function of the maths engine, then every operator.
            functionsListBox.ItemsSource = Enum.GetValues<MathFunction>().Select(f => new MathsChannelFunction(f))
                .Concat(Enum.GetValues<Operators>().Select(o => new MathsChannelFunction(o))).ToList();
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((ListBox)sender).SelectedItem != null)
            {
                // The settings object is fetched by the same resource key in every maths-channel
                // view, so all of them change one shared instance.
                var mathsChannelSettings = (MathsChannelSettings)System.Windows.Application.Current.Resources["MathsChannelSettings"];
                // Usage is sent, not Function: for a two-argument function F this is "F(,)" rather
                // than "F(x,y)".
                mathsChannelSettings.SelectedFunction = (((MathsChannelFunction)((ListBox)sender).SelectedItem).Usage);
            }
        }
    }

    public class MathsChannelFunction
    {
        internal MathsChannelFunction(MathFunction function)
        {
            string finalFunction, finalDescription, finalUsage;
            GetFunctionAndDescription(function, out finalFunction, out finalDescription, out finalUsage);
            this.Function = finalFunction;
            this.Description = finalDescription;
            this.Usage = finalUsage;
        }

        internal MathsChannelFunction(Operators operand)
        {
            string finalFunction, finalDescription, finalUsage;
            GetFunctionAndDescription(operand, out finalFunction, out finalDescription, out finalUsage);
            this.Function = finalFunction;
            this.Description = finalDescription;
            this.Usage = finalUsage;
        }

        public string Description { get; private set; }
        public string Function { get; private set; }
        public string Usage { get; private set; }

        public override string ToString()
        {
            // Any place that shows the item as plain text, without a template, shows the usage
            // form.
            return Usage;
        }

        private void GetFunctionAndDescription(MathFunction mathFunction, out string function, out string description, out string usage)
        {
            function = mathFunction.ToString();
            usage = function;
            // The description key is "Function_" plus the enum name; GetString returns null when
            // the resources have no such key.
            description = new ResourceManager("Racelogic.MathsChannel.Properties.Resources", typeof(MathFunction).Assembly).GetString("Function_" + mathFunction.ToString());
            // The FunctionDetailsAttribute on the enum member supplies the argument count that
            // shapes both strings below.
            var fd = typeof(MathFunction).GetMember(mathFunction.ToString())[0].GetCustomAttributes(typeof(FunctionDetailsAttribute), false)[0] as FunctionDetailsAttribute;

            if (fd != null)
            {
                var args = string.Empty;

                // With zero arguments, args and usage stay empty, so Function and Usage both end
                // up as the bare name.
                usage = string.Empty;

                if (fd.NumberOfArguments > 0)
                {
                    switch (fd.NumberOfArguments)
                    {
                        case 1:
                            args = "(x)";
                            usage = "()";
                            break;
                        case 2:
                            args = "(x,y)";
                            usage = "(,)";
                            break;
                        case 3:
                            args = "(x,y,z)";
                            usage = "(,,)";
                            break;
                        // Four or more arguments are lettered from 'a'. With 4, args becomes
                        // "(a,b,c,d)" and usage becomes "(,,,,)".
                        default:
                            args = "(";
                            usage = "(";
                            for (int counter = 0; counter < fd.NumberOfArguments; counter++)
                            {
                                args += (char)(Convert.ToInt32('a') + counter) + ",";
                                usage += ",";
                            }

                            // Drops the comma left after the last letter.
                            args = args.Substring(0, args.Length - 1);
                            args += ")";
                            usage += ")";
                            break;
                    }
                }

                // The name is put in front of both strings. For a 2-argument function F, usage is
                // "F(,)" and function is "F(x,y)".
                usage = function + usage;
                function = function + args;
            }
        }

        /// <summary>
        /// For operators, display text and usage are the same string: the attribute's OperatorText
        /// when present, otherwise the enum name.
        /// </summary>
        private void GetFunctionAndDescription(Operators operand, out string function, out string description, out string usage)
        {
            function = operand.ToString();
            // Operator descriptions use the key "Operator_" plus the enum name, from the same
            // resource set as functions.
            description = new ResourceManager("Racelogic.MathsChannel.Properties.Resources", typeof(MathFunction).Assembly).GetString("Operator_" + operand.ToString());
            var od = typeof(Operators).GetMember(operand.ToString())[0].GetCustomAttributes(typeof(OperatorDetailAttribute), false)[0] as OperatorDetailAttribute;

            if (od != null)
            {
                function = od.OperatorText;
            }

            usage = function;
        }
    }
}
