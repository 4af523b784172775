// Stand-in for DevExpress.XtraEditors, which no package registry serves: only the members
// that the client's forms use, each over its plain Windows Forms counterpart.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text)
        {
            return MessageBox.Show(owner, text);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            return MessageBox.Show(owner, text, caption);
        }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout();
        }
    }

    public enum LabelAutoSizeMode
    {
        None,
        Horizontal
    }

    public class LabelControl : Label
    {
        public LabelAutoSizeMode AutoSizeMode
        {
            get { return AutoSize ? LabelAutoSizeMode.Horizontal : LabelAutoSizeMode.None; }
            set { AutoSize = value == LabelAutoSizeMode.Horizontal; }
        }
    }

    public class TextEdit : TextBox, ISupportInitialize
    {
        /// <summary>
        /// The editor's settings; here the text box itself carries them.
        /// </summary>
        public TextEdit Properties
        {
            get { return this; }
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout();
        }
    }

    public class SimpleButton : Button
    {
    }
}
