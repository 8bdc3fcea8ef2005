/*
 * Shows a modal Windows Forms prompt with one text box, built in code on each call, and returns
 * the button that closed it while writing the entered text back through a ref parameter. An
 * optional validation delegate keeps the dialog open on OK until the text passes, and
 * ValidSerialNumber is one such check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZenveTec
{
   internal class InputBox
   {
      /// <summary>
      /// Same dialog with no validation, so OK closes it whatever was typed.
      /// </summary>
      public static DialogResult Show(string title, string promptText, ref string value)
      {
         return Show(title, promptText, ref value, null);
      }

      public static DialogResult Show(string title, string promptText, ref string value, InputBox.InputBoxValidation validation)
      {
         Form form = new Form();
         Label label = new Label();
         TextBox textBox = new TextBox();
         Button buttonOk = new Button();
         Button buttonCancel = new Button();

         form.TopMost = true;
         form.Text = title;
         label.Text = promptText;
         textBox.Text = value;
         buttonOk.Text = "OK";
         buttonCancel.Text = "Cancel";

         buttonOk.DialogResult = DialogResult.OK;
         buttonCancel.DialogResult = DialogResult.Cancel;

         label.SetBounds(9, 20, 372, 13);
         textBox.SetBounds(12, 36, 372, 20);
         buttonOk.SetBounds(228, 72, 75, 23);
         buttonCancel.SetBounds(309, 72, 75, 23);

         label.AutoSize = true;
         textBox.Anchor |= AnchorStyles.Right;
         buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

         form.ClientSize = new Size(396, 107);
         form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
         // The label auto-sizes to the prompt, so the width is set after it is added: at least 300
         // pixels, or 10 past the label's right edge, so a label ending at 409 gives 419. The
         // right-anchored text box and buttons follow the new width.
         form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
         form.FormBorderStyle = FormBorderStyle.FixedDialog;
         form.StartPosition = FormStartPosition.CenterScreen;
         form.MinimizeBox = false;
         form.MaximizeBox = false;
         form.AcceptButton = buttonOk;
         form.CancelButton = buttonCancel;

         if (validation != null)
            form.FormClosing += (sender, e) =>
             {
                if (form.DialogResult == DialogResult.OK)
                {
                   string message = validation(textBox.Text);
                   // Only a close by OK is checked; an empty message means valid, while any other
                   // text cancels the close, shows the message and returns focus to the text box.
                   e.Cancel = message != "";
                   if (e.Cancel)
                   {
                      MessageBox.Show(form, message, "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                      textBox.Focus();
                   }
                }
             };

         DialogResult dialogResult = form.ShowDialog();
         // The text is written back whatever the result, including after Cancel.
         value = textBox.Text;
         return dialogResult;
      }

      /// <summary>
      /// Rejects empty input; otherwise strips a leading VVH in any letter case and requires the
      /// rest to parse as an int, so vvh1234 passes while VVH alone or VVH12A fails.
      /// </summary>
      internal static InputBoxValidation ValidSerialNumber = delegate(string val)
      {
         if (val == "")
            return "Value cannot be empty";
         else
         {
            if (val.ToUpper().StartsWith("VVH"))
                  val = val.Remove(0, 3);
            int valAsInt;
            if (false == int.TryParse(val, out valAsInt))
               return "serial number is not valid";
         }
         return "";
      };

      /// <summary>
      /// Receives the text box contents and returns an error message, or an empty string when the
      /// text is acceptable.
      /// </summary>
      public delegate string InputBoxValidation(string errorMessage);
   }
}
