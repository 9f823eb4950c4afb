// Stand-in for Ookii.Dialogs.Wpf's VistaOpenFileDialog: hands on to the open file dialog of
// .NET Framework (Microsoft.Win32.OpenFileDialog).
namespace Ookii.Dialogs.Wpf
{
    public class VistaOpenFileDialog
    {
        /// <summary>
        /// Only FileName is copied back; Ookii also gives every chosen file in FileNames.
        /// </summary>
        public bool Multiselect { get; set; }
        public string Title { get; set; }
        public string FileName { get; set; }
        public string Filter { get; set; }

        public bool? ShowDialog()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = this.Multiselect,
                Title = this.Title,
                FileName = this.FileName,
                Filter = this.Filter
            };
            bool? result = dialog.ShowDialog();
            if (result == true)
                this.FileName = dialog.FileName;
            return result;
        }
    }
}
