// Stand-in for FlexibleMessageBox (JR.Utils.GUI.Forms): hands on to the message box of
// .NET Framework (System.Windows.Forms.MessageBox).
using System.Windows.Forms;

namespace JR.Utils.GUI.Forms
{
    public static class FlexibleMessageBox
    {
        public static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }
    }
}
