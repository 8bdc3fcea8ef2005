// Stand-in for the outside suite's ActiproSoftware.Windows.Controls.Editors.Int32EditBox (not served by any registry).
// An edit box for a whole number.
using System.Globalization;

namespace ActiproSoftware.Windows.Controls.Editors
{
    public class Int32EditBox : EditBoxBase<int>
    {
        public Int32EditBox()
            : base(int.MinValue, int.MaxValue)
        {
        }

        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }

        protected override string Format(int value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
