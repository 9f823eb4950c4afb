// Stand-in for Ookii.Dialogs.Wpf's VistaFolderBrowserDialog: hands on to the folder browser of
// .NET Framework (System.Windows.Forms.FolderBrowserDialog).
namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public string Description { get; set; }
        public string SelectedPath { get; set; }
        public bool ShowNewFolderButton { get; set; }

        // The framework's dialog always shows the description, above its folder tree.
        public bool UseDescriptionForTitle { get; set; }

        public bool? ShowDialog()
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = this.Description;
                dialog.SelectedPath = this.SelectedPath;
                dialog.ShowNewFolderButton = this.ShowNewFolderButton;
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;
                this.SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
