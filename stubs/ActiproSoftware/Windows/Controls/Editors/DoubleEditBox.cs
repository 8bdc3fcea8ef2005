// Stand-in for the outside suite's ActiproSoftware.Windows.Controls.Editors.DoubleEditBox (not served by any registry).
// An edit box for a real number.
using System.Globalization;

namespace ActiproSoftware.Windows.Controls.Editors
{
    public class DoubleEditBox : EditBoxBase<double>
    {
        public DoubleEditBox()
            : base(double.MinValue, double.MaxValue)
        {
        }

        protected override bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value);
        }

        protected override string Format(double value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
