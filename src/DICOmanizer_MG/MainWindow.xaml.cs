/*
 * Sorts DICOM files from an input folder into a patient and series folder tree under an output
 * folder. It also offers read-only summaries of folders and a helper that builds placeholder RT
 * plan files for dose files. Most operations start from the same scan: files in a folder,
 * optionally recursive, from which the Dicom library can read tag 0008,0060, and whose names don't
 * contain "_ignore". The organize job moves files rather than copying them and then deletes input
 * folders it has left empty. Folder and template choices go into application settings, which
 * OnClosing saves. Long loops await short delays or Task.Run so the WPF window can repaint
 * progress between files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Ookii.Dialogs.Wpf;
using Dicom;
using JR.Utils.GUI.Forms;
using System.Reflection;
using System.Windows.Input;
using DICOmanizer_MG.Properties;
using EvilDICOM.Core;
using EvilDICOM.Core.Element;
using EvilDICOM.Core.Enums;
using EvilDICOM.Core.Interfaces;
using EvilDICOM.Core.Helpers;

namespace DICOmanizer_MG
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public string logtext;
        /// <summary>
        /// Folder scanned by the organize job, the input and plan peeks, the dummy-plan helper and
        /// the file listing; it comes from settings, the folder dialog or the Desktop fallback.
        /// </summary>
        public string inputFolderPath;
        /// <summary>
        /// Root of the sorted tree. The organize job creates it if missing, and when the no-output
        /// box is ticked runButton_Click overwrites it with the input path.
        /// </summary>
        public string outputFolderPath;
        public string defaultFolderPath;

        /// <summary>
        /// Builds the title from the assembly's file version and the number of whole days since the
        /// executable was last written. It then restores the last input and output folders from
        /// settings. A saved folder that no longer exists falls back to the Desktop, or
        /// Desktop\anon for output. The output folder need not exist yet, because the organize job
        /// creates it. The resolved paths are written back into settings so that a later Save keeps
        /// them.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(executingAssembly.Location);

            string version = info.FileVersion;
            DateTime myCompileTime = File.GetLastWriteTime(executingAssembly.Location);
            // The cast truncates toward zero: an age of 2.9 days shows as 2.
            TimeSpan myAge = DateTime.Now - myCompileTime;
            Title = "DICOM-Organizer by FENTEDOR (v." + version + ")" + string.Format(" last updated {0} days before", (int)myAge.TotalDays);

            this.ProgressTextBlock.Text = "Press Start to begin the organize-job";
            progressBar.Value = 0;

            if (System.IO.Directory.Exists(DICOmanizer_MG.Properties.Settings.Default.Input))
            {
                this.inputFolderPath = DICOmanizer_MG.Properties.Settings.Default.Input;
            }
            else
            {
                this.inputFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            if (System.IO.Directory.Exists(DICOmanizer_MG.Properties.Settings.Default.Output))
            {
                this.outputFolderPath = DICOmanizer_MG.Properties.Settings.Default.Output;
            }
            else
            {
                this.outputFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\anon";
            }

            this.pathInputTextBlock.Text = this.inputFolderPath;
            DICOmanizer_MG.Properties.Settings.Default.Input = this.inputFolderPath;
            this.pathOutputTextBlock.Text = this.outputFolderPath;
            DICOmanizer_MG.Properties.Settings.Default.Output = this.outputFolderPath;

            this.ShowLogMsg("Input path: " + this.inputFolderPath);
            this.ShowLogMsg("Output path: " + this.outputFolderPath);
        }

        /// <summary>
        /// Starts the organize job. With the no-output box ticked, files are sorted into a tree
        /// under the input folder itself. The button is disabled here and re-enabled by
        /// Anonymize_Progress when its loop ends.
        /// </summary>
        private void runButton_Click(Object sender, RoutedEventArgs e)
        {

            if (this.NoOutputCheckBox.IsChecked == true)
            {
                this.outputFolderPath = this.inputFolderPath;
                this.ShowLogMsg("New Output path: " + this.outputFolderPath);
            }

            progressBar.Value = 0;
            runButton.IsEnabled = false;

            this.ShowLogMsg("\nNew organize-job has started.");
            // Anonymize_Progress is async void, so this call returns at its first await and the
            // rest runs on the UI thread between repaints. The null arguments are never read
            // there.
            Anonymize_Progress(null, null);
        }

        private async void Anonymize_Progress(object sender, RoutedEventArgs e)
        {
            // Only the root is made here; per-file subfolders are created inside the loop.
            if (!Directory.Exists(this.outputFolderPath))
                Directory.CreateDirectory(this.outputFolderPath);

            runButton.IsEnabled = false;

            string dir = inputFolderPath;
            IEnumerable<string> toAnonymize = Enumerable.Empty<string>();
            // The Where query is lazy: each file is opened and tested when the foreach below walks
            // it. A file whose modality read yields "fail" is skipped and stays where it is. The &
            // evaluates both sides, so a file is parsed even when its name contains "_ignore".
            if (subDirCheckBox.IsChecked == false)
            {
                toAnonymize = Directory.GetFiles(dir).Where(f => DumpSingleDicomTag(f, "0008,0060") != "fail" & !Path.GetFileName(f).Contains("_ignore"));
            }
            else
            {
                toAnonymize = Directory.GetFiles(dir, "*", System.IO.SearchOption.AllDirectories).Where(f => DumpSingleDicomTag(f, "0008,0060") != "fail" & !Path.GetFileName(f).Contains("_ignore"));
            }


            // The switches below copy the checkbox states onto the library's default anonymization
            // settings object.
            EvilDICOM.Anonymization.Settings.AnonymizationSettings settings = EvilDICOM.Anonymization.Settings.AnonymizationSettings.Default;

            if (removePrivateTagsCheckBox.IsChecked == true)
                settings.DoRemovePrivateTags = true;
            else
            {
                settings.DoRemovePrivateTags = false;
            }

            if (anonymizeUIDsCheckBox.IsChecked == true)
                settings.DoAnonymizeUIDs = true;
            else
            {
                settings.DoAnonymizeUIDs = false;
            }
            if (anonymizeStudyIDsCheckBox.IsChecked == true)
                settings.DoAnonymizeStudyIDs = true;
            else
            {
                settings.DoAnonymizeStudyIDs = false;
            }
            if (anonymizeNamesCheckBox.IsChecked == true)
                settings.DoAnonymizeNames = true;
            else
            {
                settings.DoAnonymizeNames = false;
            }
            // LastName is set only when both the patient ID box and the last-name box hold text.
            if (this.patientIdTextBox.Text != "")
                if (this.LastNameTextBox.Text != "")
                    settings.LastName = this.LastNameTextBox.Text;
            int count = 1;
            bool anonymizeSuccess = true;
            foreach (string file in toAnonymize)
            {
                // Yields to the dispatcher so the window repaints and stays responsive. The
                // continuation resumes on the UI thread, where the controls can be updated.
                await Task.Delay(1);
                // EvilDICOM parses the file to build the path; the Dicom library already parsed it
                // once in the filter.
                DICOMObject dcm = DICOMObject.Read(file);
                // A file whose name contains ".dcm" in any case gets no suffix, and any other file
                // gets ".dcm". Example: "IMG001" gets the suffix, "ct.DCM.bak" does not.
                string dcmSuffix = Path.GetFileName(file).ToLower().Contains(".dcm") ? "" : ".dcm";

                ProgressTextBlock.Text = "Processing....";

                // Each name part starts empty, so a part whose element isn't read leaves an empty
                // piece in the generated path.
                string outputfilePath = "";
                string pat = "";
                string seriesDescription = "";
                string seriesId = "";
                string sopUID = "";
                try
                {
                    // The patient folder is "<name>_(<id>)" with invalid characters replaced, and
                    // it is built only when both elements are string elements. The name comes from
                    // a Dicom library read and the ID from EvilDICOM.
                    if (dcm.FindFirst(TagHelper.PatientName) is AbstractElement<string> && dcm.FindFirst(TagHelper.PatientID) is AbstractElement<string>)
                    {
                        pat += MakeFilenameValid(DumpSingleDicomTag(file, "0010,0010") + "_(" + dcm.FindFirst(TagHelper.PatientID).DData.ToString() + ")");
                    }
                    // The SOP Instance UID for the file name is read only when a StudyID string
                    // element exists; otherwise sopUID stays empty.
                    if (dcm.FindFirst(TagHelper.StudyID) is AbstractElement<string>)
                    {
                        sopUID += MakeFilenameValid(dcm.FindFirst(TagHelper.SOPInstanceUID).DData.ToString());
                    }
                    // Description and series number are read together, both with spaces stripped,
                    // and only when a description element exists.
                    if (dcm.FindFirst(TagHelper.SeriesDescription) is AbstractElement<string>)
                    {
                        seriesDescription += MakeFilenameValid(dcm.FindFirst(TagHelper.SeriesDescription).DData.ToString()).Replace( " ", "");
                        seriesId += MakeFilenameValid(dcm.FindFirst(TagHelper.SeriesNumber).DData.ToString()).Replace(" ", "");
                    }

                    // StudyDate must be readable as a DateTime, but the value used is the
                    // treatment date for RTRECORD files and the series date for all other files.
                    // An exception from any of these reads or casts sends the file to the ERROR
                    // branch.
                    DateTime seriesdateDateTime = (DateTime)dcm.FindFirst(TagHelper.StudyDate).DData;
                    if (dcm.FindFirst(TagHelper.Modality).DData.ToString() == "RTRECORD")
                        seriesdateDateTime = (DateTime)dcm.FindFirst(TagHelper.TreatmentDate).DData;
                    else
                        seriesdateDateTime = (DateTime)dcm.FindFirst(TagHelper.SeriesDate).DData;
                    // The yyyy-MM-dd format makes series folders sort by date.
                    string seriesdate = seriesdateDateTime.ToString("yyyy-MM-dd");

                    // If the cleaned, space-free description is over 30 characters, its first 30
                    // are kept. Otherwise it is kept when longer than one character and replaced
                    // by "null" when it has zero or one. Example: a 42-character description
                    // becomes its first 30, "T1" stays "T1", and "" or "A" become "null".
                    seriesDescription = MakeFilenameValid(seriesDescription).Replace(" ", "").Length > 30 ? seriesDescription.Substring(0, 30) : seriesDescription.Length > 1 ? seriesDescription : "null";
                    string modality = MakeFilenameValid(Convert.ToString(dcm.FindFirst(TagHelper.Modality).DData));
                    // Default layout:
                    // <output>\<patient>\<date>_<modality>_<series#>_<description>\<modality>_<date>_<SOP
                    // UID><suffix>.
                    outputfilePath = outputFolderPath + "\\" + pat + "\\" + "\\" + seriesdate + "_" + modality + "_" + seriesId + "_" + seriesDescription + "\\" + modality + "_" + seriesdate + "_" + sopUID + dcmSuffix;
                    // With original names kept, the layout becomes
                    // <output>\<patient>\<modality>\<date>_<series#>\<original name>, and only the
                    // move below can add ".dcm".
                    if (KeepFileNamesCheckBox.IsChecked == true)
                        outputfilePath = outputFolderPath + "\\" + pat + "\\" + modality + "\\" + seriesdate + "_" + seriesId + "\\" + Path.GetFileName(file);
                }
                catch
                {
                    // Fallback name in ERROR is <modality>_Error_<sopUID><suffix>, where sopUID
                    // holds whatever was set before the exception, possibly nothing.
                    outputfilePath = outputFolderPath + "\\ERROR\\" + MakeFilenameValid(Convert.ToString(dcm.FindFirst(TagHelper.Modality).DData)) + "_Error_" + sopUID + dcmSuffix;
                    if (KeepFileNamesCheckBox.IsChecked == true)
                        outputfilePath = outputFolderPath + "\\ERROR\\" + Path.GetFileName(file);
                }
                // A folder that doesn't exist yet can't hold a clashing file, so only an existing
                // folder goes through the duplicate test.
                if (Directory.Exists(Path.GetDirectoryName(outputfilePath)))
                {
                    // A clash is tested both for the exact path and with ".dcm" appended, matching
                    // the name the move would use. The move appends ".dcm" when the path contains
                    // no "dcm" anywhere, in any case.
                    if (!File.Exists(outputfilePath) && !File.Exists(outputfilePath + ".dcm"))
                        File.Move(file, outputfilePath.ToLower().Contains("dcm") ? outputfilePath : outputfilePath + ".dcm");
                    else
                    {
                        // A clashing source is moved into NotMovedDuplicates under the input
                        // folder, keeping its file name. If that folder already holds a file of
                        // the same name, the source is deleted instead. Folder creation errors are
                        // swallowed.
                        string duplicateFolderPath = inputFolderPath + @"\NotMovedDuplicates\";
                        try
                        {
                            Directory.CreateDirectory(duplicateFolderPath);
                        }
                        catch { }
                        if (File.Exists(duplicateFolderPath + Path.GetFileName(file)))
                        {
                            File.Delete(file);
                        }
                        else
                            File.Move(file, inputFolderPath + @"\NotMovedDuplicates\" + Path.GetFileName(file));
                    }
                }
                else
                {
                    // For a new target folder, the full chain of folders is created before the
                    // move.
                    Directory.CreateDirectory(Path.GetDirectoryName(outputfilePath));
                    File.Move(file, outputfilePath.ToLower().Contains("dcm") ? outputfilePath : outputfilePath + ".dcm");
                    await Task.Delay(1);
                }
                count += 1;
            }
            // On success, folders emptied by the moves are deleted from the input tree, while the
            // input folder itself is kept.
            if (anonymizeSuccess)
            {
                this.ShowLogMsg("Organize-job completed successfully.");
                this.ShowLogMsg("");
                this.ProgressTextBlock.Text = "Organize-job completed successfully";
                progressBar.Value = 100;
                this.DeleteEmptyFolders(this.inputFolderPath);
            }
            else
            {
                this.ShowLogMsg("Organize-job completed with Erros.");
                this.ShowLogMsg("");
                this.ProgressTextBlock.Text = "Organize-job completed with Errors";
                progressBar.Value = 100;
            }
            // Re-enables the button that runButton_Click disabled.
            runButton.IsEnabled = true;
        }

        /// <summary>
        /// Appends a line to the log box and moves the caret and the view to the end so the latest
        /// message is visible.
        /// </summary>
        private void ShowLogMsg(string text)
        {
            logTextBox.AppendText(text + "\n");
            this.logTextBox.SelectionStart = logTextBox.Text.Length;
            this.logTextBox.ScrollToEnd();
        }

        /// <summary>
        /// Copies the listed text boxes into settings and saves them. The save also writes the
        /// paths and templates assigned to settings earlier in the session.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            DICOmanizer_MG.Properties.Settings.Default.Linac = this.newLinacTextBox.Text;
            DICOmanizer_MG.Properties.Settings.Default.Comment = this.newPlanCommentTextBox.Text;
            DICOmanizer_MG.Properties.Settings.Default.DeviceNumber = this.newDeviceIDTextBox.Text;
            DICOmanizer_MG.Properties.Settings.Default.ModelName = this.newManuModelTextBox.Text;
            DICOmanizer_MG.Properties.Settings.Default.IDchangeCount = this.IDchangeCount.Text;
            DICOmanizer_MG.Properties.Settings.Default.Save();
            base.OnClosing(e);
        }
        /// <summary>
        /// Lets the user pick the input folder, starting at the current one. The choice goes into
        /// settings now but is written to disk only by OnClosing.
        /// </summary>
        private void SetInputFolderButton_Click(object sender, RoutedEventArgs e)
        {
            VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog
            {
                Description = "Select DICOM File input folder",
                SelectedPath = this.inputFolderPath,
                ShowNewFolderButton = true,
                UseDescriptionForTitle = true
            };
            if (dialog.ShowDialog() == true)
            {
                this.inputFolderPath = dialog.SelectedPath;
                this.pathInputTextBlock.Text = this.inputFolderPath;
                DICOmanizer_MG.Properties.Settings.Default.Input = this.inputFolderPath;
                this.ShowLogMsg("\nnew Input path: " + this.inputFolderPath + "\n");
            }
        }

        /// <summary>
        /// Picks the output folder in the same way as the input picker. The text block it updates
        /// is also what NoOutputCheckBox_Unchecked restores the output path from.
        /// </summary>
        private void SetOutputFolderButton_Click(object sender, RoutedEventArgs e)
        {
            VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog
            {
                Description = "Select DICOM File output folder",
                SelectedPath = this.outputFolderPath,
                ShowNewFolderButton = true,
                UseDescriptionForTitle = true
            };
            if (dialog.ShowDialog() == true)
            {
                this.outputFolderPath = dialog.SelectedPath;
                this.pathOutputTextBlock.Text = this.outputFolderPath;
                DICOmanizer_MG.Properties.Settings.Default.Output = this.outputFolderPath;
                this.ShowLogMsg("\nnew Output path: " + this.outputFolderPath + "\n");
            }
        }

        /// <summary>
        /// Replaces each character the platform forbids in file names with '_', path separators
        /// included, so a tag value can't add directory levels. Example: on Windows "A/B:C" becomes
        /// "A_B_C".
        /// </summary>
        public string MakeFilenameValid(string s)
        {
            char[] invalidPathChars = System.IO.Path.GetInvalidFileNameChars();
            foreach (char c in invalidPathChars)
            {
                s = s.Replace(c, '_');
            }
            return s;
        }

        /// <summary>
        /// Opens the whole file with the Dicom library, decoding text as UTF-8, and returns the
        /// tag's value as a string. Any exception while opening the file, parsing the tag or
        /// reading the value returns "fail", which the folder scans use to skip a file. Each call
        /// parses the file again, so a caller that tests several tags reads the file several times.
        /// </summary>
        private string DumpSingleDicomTag(string dicomFile, string tagNumber)
        {
            string cn = "empty";
            try
            {
                Dicom.DicomDataset dicomDataset = Dicom.DicomFile.Open(dicomFile, System.Text.Encoding.UTF8, null, Dicom.FileReadOption.ReadAll).Dataset;
                Dicom.DicomTag dicomTag = Dicom.DicomTag.Parse(tagNumber);
                cn = dicomDataset.GetString(dicomTag);
            }
            catch
            {
                cn = "fail";
            }
            return cn;
        }

        /// <summary>
        /// Builds "&lt;patient name&gt;_&lt;patient ID&gt;_&lt;modality&gt;" from tags 0010,0010,
        /// 0010,0020 and 0008,0060 for the peek summaries, or returns "fail" if any step throws.
        /// Unlike DumpSingleDicomTag, it opens the file without a UTF-8 encoding argument.
        /// </summary>
        private string DumpPeakDicomTags(string dicomFile)
        {
            string cn = "empty";
            try
            {
                Dicom.DicomDataset dicomDataset = Dicom.DicomFile.Open(dicomFile, Dicom.FileReadOption.ReadAll).Dataset;

                Dicom.DicomTag dicomTag0 = Dicom.DicomTag.Parse("0010,0010");
                string pat = dicomDataset.GetString(dicomTag0);

                Dicom.DicomTag dicomTag1 = Dicom.DicomTag.Parse("0010,0020");
                string pid = dicomDataset.GetString(dicomTag1);

                Dicom.DicomTag dicomTag2 = Dicom.DicomTag.Parse("0008,0060");
                string mod = dicomDataset.GetString(dicomTag2);
                cn = pat + "_" + pid + "_" + mod;
            }
            catch
            {
                cn = "fail";
            }
            return cn;
        }

        /// <summary>
        /// Builds
        /// "&lt;orgroot&gt;.&lt;month&gt;&lt;day&gt;.&lt;hour&gt;&lt;minute&gt;&lt;second&gt;&lt;ms&gt;.&lt;GUID
        /// digits&gt;" and cuts it to 60 characters. The time parts aren't zero-padded, so
        /// different times can give the same digits. The number of digits kept from the GUID
        /// varies, and the cut can shorten that suffix.
        /// </summary>
        private string GenerateClassUID(string orgroot)
        {
            DateTime stamp = DateTime.Now;
            string timeStamp = stamp.Month.ToString() + stamp.Day.ToString() + "." + stamp.Hour.ToString() + stamp.Minute.ToString() + stamp.Second.ToString() + stamp.Millisecond.ToString();

            string suffix = new string(System.Guid.NewGuid().ToString().Where(char.IsDigit).ToArray());

            string generatedUID = $"{orgroot}.{timeStamp}.{suffix}";
            generatedUID = generatedUID.Length > 60 ? generatedUID.Substring(0, 60) : generatedUID;
            return generatedUID;
        }

        /// <summary>
        /// Uses the same scheme as GenerateClassUID, but with the second before the minute and a
        /// 64-character cap, the DICOM limit for a UID.
        /// </summary>
        private string GenerateInstanceUID(string orgroot)
        {
            DateTime stamp = DateTime.Now;
            string timeStamp = stamp.Month.ToString() + stamp.Day.ToString() + "." + stamp.Hour.ToString() + stamp.Second.ToString() + stamp.Minute.ToString() + stamp.Millisecond.ToString();

            string suffix = new string(System.Guid.NewGuid().ToString().Where(char.IsDigit).ToArray());

            string generatedUID = $"{orgroot}.{timeStamp}.{suffix}";
            generatedUID = generatedUID.Length > 64 ? generatedUID.Substring(0, 64) : generatedUID;
            return generatedUID;
        }

        /// <summary>
        /// Logs a summary of the input folder without changing it: the file count, the distinct
        /// patient IDs, then one line per distinct name_ID_modality string with how many files
        /// share it, such as "A^B_123_CT_#12". The lazy query is walked three times (patient list,
        /// Count, summary), and each walk opens every file again.
        /// </summary>
        private async void PeakInputFolderButton_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(this.inputFolderPath))
            {
                string dir = inputFolderPath;
                IEnumerable<string> toAnonymize = Enumerable.Empty<string>();
                if (subDirCheckBox.IsChecked == false)
                {
                    toAnonymize = Directory.GetFiles(dir).Where(f => DumpSingleDicomTag(f, "0008,0060") != "fail" & !Path.GetFileName(f).Contains("_ignore"));
                }
                else
                {
                    toAnonymize = Directory.GetFiles(dir, "*", System.IO.SearchOption.AllDirectories).Where(f => DumpSingleDicomTag(f, "0008,0060") != "fail" & !Path.GetFileName(f).Contains("_ignore"));
                }


                List<string> patList = new List<string>();
                foreach (string file in toAnonymize)
                {
                    // An ID that can't be read adds "fail" to the list, which Distinct then counts
                    // as one extra patient.
                    patList.Add(DumpSingleDicomTag(file, "0010,0020"));
                }
                patList = patList.Distinct().ToList();
                // np is at least 1 inside the branch below, so the percentage never divides by
                // zero. Example: with np = 3, integer division gives 33, 66 and 100.
                int np = toAnonymize.Count();
                this.ShowLogMsg("\nNew Input-Peaking has started.");
                this.ShowLogMsg("Number of DICOM files for peaking: " + np.ToString() + " (Patients: " + patList.Count() + ")\n");
                if (np > 0)
                {
                    this.ShowLogMsg("");
                    int count = 1;
                    List<string> peakList = new List<string>();
                    foreach (string file in toAnonymize)
                    {
                        try
                        {
                            // The file read runs on a pool thread, and the continuation returns to
                            // the UI thread for the progress updates.
                            await Task.Run(() => peakList.Add(DumpPeakDicomTags(file) + "_#"));
                            progressBar.Value = count * 100 / np;
                            ProgressTextBlock.Text = "Reading DICOM-Files....";
                            count += 1;
                        }
                        catch
                        {
                            this.ShowLogMsg("Error reading " + file);
                            count += 1;
                        }
                    }
                    // Groups identical strings. The "_#" appended earlier makes each count print
                    // as "_#<n>".
                    var query = peakList.GroupBy(x => x)
                        .Select(y => new { Element = y.Key, Counter = y.Count() });

                    foreach (var x in query)
                    {
                        this.ShowLogMsg(x.Element + x.Counter);
                    }
                    progressBar.Value = 0;
                    ProgressTextBlock.Text = "DICOM-Peak finished - Press Start to begin organize";
                }
                else { this.ShowLogMsg("No Dicom-Peak possible. Folder does not contain Dicom-Files."); }
            }
            else { this.ShowLogMsg("No Dicom-Peak possible. Folder does not exist."); }
        }

        /// <summary>
        /// Builds the same summary for the output folder, using the same subfolder checkbox. Each
        /// file is first parsed with EvilDICOM. A file it can't read is logged and left out of the
        /// grouped lines, though it still counts toward np.
        /// </summary>
        private async void PeakOutputFolderButton_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(this.outputFolderPath))
            {
                string dir = outputFolderPath;
                IEnumerable<string> toAnonymize = Enumerable.Empty<string>();
                if (subDirCheckBox.IsChecked == false)
                {
                    toAnonymize = Directory.GetFiles(dir).Where(f => DumpSingleDicomTag(f, "0008,0060") != "fail" & !Path.GetFileName(f).Contains("_ignore"));
                }
                else
                {
                    toAnonymize = Directory.GetFiles(dir, "*", System.IO.SearchOption.AllDirectories).Where(f => DumpSingleDicomTag(f, "0008,0060") != "fail" & !Path.GetFileName(f).Contains("_ignore"));
                }

                List<string> patList = new List<string>();
                foreach (string file in toAnonymize)
                {
                    patList.Add(DumpSingleDicomTag(file, "0010,0020"));
                }
                patList = patList.Distinct().ToList();
                int np = toAnonymize.Count();
                this.ShowLogMsg("\nNew Output-Peaking has started.");
                this.ShowLogMsg("Number of DICOM files for peaking: " + np.ToString() + " (Patients: " + patList.Count() + ")\n");
                if (np > 0)
                {
                    this.ShowLogMsg("");
                    int count = 1;
                    List<string> peakList = new List<string>();
                    foreach (string file in toAnonymize)
                    {
                        try
                        {
                            // The parsed object isn't used afterwards. The read only decides
                            // whether the file goes to the catch.
                            DICOMObject dcm = DICOMObject.Read(file);
                            await Task.Run(() => peakList.Add(DumpPeakDicomTags(file) + "_#"));
                            progressBar.Value = count * 100 / np;
                            ProgressTextBlock.Text = "Reading DICOM-Files....";
                            count += 1;
                        }
                        catch
                        {
                            this.ShowLogMsg("Error reading " + file);
                            count += 1;
                        }
                    }
                    var query = peakList.GroupBy(x => x)
                        .Select(y => new { Element = y.Key, Counter = y.Count() });

                    foreach (var x in query)
                    {
                        this.ShowLogMsg(x.Element + x.Counter);
                    }
                    progressBar.Value = 0;
                    ProgressTextBlock.Text = "DICOM-Peak finished - Press Start to begin organize";
                }
                else { this.ShowLogMsg("No Dicom-Peak possible. Folder does not contain Dicom-Files."); }
            }
            else { this.ShowLogMsg("No Dicom-Peak possible. Folder does not exist."); }
        }

        /// <summary>
        /// Summarizes RTPLAN files in the input folder by patient name, patient ID and treatment
        /// machine name, counting plans per combination. Only files whose modality reads exactly
        /// "RTPLAN" are scanned, and a plan whose elements can't be read is logged as a read error.
        /// </summary>
        private async void PeakLinacFolderButton_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(this.inputFolderPath))
            {
                string dir = inputFolderPath;
                IEnumerable<string> toAnonymize = Enumerable.Empty<string>();
                if (subDirCheckBox.IsChecked == false)
                {
                    toAnonymize = Directory.GetFiles(dir).Where(f => DumpSingleDicomTag(f, "0008,0060") == "RTPLAN" & !Path.GetFileName(f).Contains("_ignore"));
                }
                else
                {
                    toAnonymize = Directory.GetFiles(dir, "*", System.IO.SearchOption.AllDirectories).Where(f => DumpSingleDicomTag(f, "0008,0060") == "RTPLAN" & !Path.GetFileName(f).Contains("_ignore"));
                }

                List<string> patList = new List<string>();
                foreach (string file in toAnonymize)
                {
                    patList.Add(DumpSingleDicomTag(file, "0010,0020"));
                }
                patList = patList.Distinct().ToList();
                int np = toAnonymize.Count();
                this.ShowLogMsg("\nNew Linac-Peaking has started.");
                this.ShowLogMsg("Number of plans for peaking: " + np.ToString() + " (Patients: " + patList.Count() + ")\n");
                if (np > 0)
                {
                    this.ShowLogMsg("");
                    int count = 1;
                    List<string> peakList = new List<string>();
                    foreach (string file in toAnonymize)
                    {
                        try
                        {
                            DICOMObject dcm = DICOMObject.Read(file);
                            // dcm is read on the UI thread, and only the string building and the
                            // Add run on the pool thread.
                            await Task.Run(() => peakList.Add(dcm.FindFirst(TagHelper.PatientName).DData.ToString() + "_" + dcm.FindFirst(TagHelper.PatientID).DData.ToString() + "_" + dcm.FindFirst(TagHelper.TreatmentMachineName).DData.ToString() + "_#"));
                            progressBar.Value = count * 100 / np;
                            ProgressTextBlock.Text = "Reading Plan-Files....";
                            count += 1;
                        }
                        catch
                        {
                            this.ShowLogMsg("Error reading " + file);
                            count += 1;
                        }
                    }
                    var query = peakList.GroupBy(x => x)
                        .Select(y => new { Element = y.Key, Counter = y.Count() });

                    foreach (var x in query)
                    {
                        this.ShowLogMsg(x.Element + x.Counter);
                    }
                    progressBar.Value = 0;
                    ProgressTextBlock.Text = "Linac-Peak finished - Press Start to begin Anonymization";
                }
                else { this.ShowLogMsg("No Linac-Peak possible. Folder does not contain Plan-Files."); }
            }
            else { this.ShowLogMsg("No Dicom-Peak possible. Folder does not exist."); }
        }

        private void AboutMe_Click(object sender, RoutedEventArgs e)
        {
            JR.Utils.GUI.Forms.FlexibleMessageBox.Show("See more of my apps on GitHub:\n\nhttps://github.com/example-dev\n\nPersonal information can be found on my LinkedIn:\n\nhttps://www.linkedin.com/in/example-dev\n\nHave fun.\nAlex", "About me");
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private static StringBuilder stdErr = new StringBuilder("");
        private void Disclaimer_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.MessageBox.Show("This program is not tested for commercial or clinical use.\n\nYou use it at your own risk, and you are responsible for the interpretation of any results.", "Disclaimer");
        }

        /// <summary>
        /// When the experimental option is switched on, highlights its menu item and shows the
        /// prerequisites for converting dose files; switching it off only resets the color. The
        /// dummy-plan helper checks the same option.
        /// </summary>
        private void ExplanationCK_Click(object sender, RoutedEventArgs e)
        {
            if (CK_CheckBox.IsChecked)
            {
                ExperimentalMenuItem.Background = System.Windows.Media.Brushes.LightSteelBlue;
                JR.Utils.GUI.Forms.FlexibleMessageBox.Show("Be aware that this feature is only tested for a specific CyberKnife DICOM export and \nmay not achieve the desired result in your case.\n\n" +
                    "To reduce the likelihood of errors, please note the following:\n\n" +
                    " - enable \'Create Dummy-Plans\'\n - no RP-File for CyberKnife-Dose and -StructureSet should be present\n" +
                    " - DICOM-Tag (0008,1090) of the RD-File has to contain \'CyberKnife\' in some way\n" +
                    " - the original RD-File has to be edited. Therefore a safety copy will be created in the input folder.", "Explanation");
            }
            else
            {
                ExperimentalMenuItem.Background = System.Windows.Media.Brushes.GhostWhite;
            }
        }

        /// <summary>
        /// Right-click handler of the dummy-plan button, active only when the dummy option is
        /// ticked. For each scanned RTDOSE file it may first rewrite the dose (experimental option)
        /// and then reads the plan SOP Instance UID the dose refers to. When no scanned RTPLAN has
        /// that UID, it builds a plan from the template next to the dose. The dummy reuses the
        /// referenced UID, takes the frame of reference, study UID, patient name and ID from the
        /// dose, and refers to an RTSTRUCT with the same frame of reference.
        /// </summary>
        private async void DummyFileButton_RightClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed && TryDummyCheckBox.IsChecked == true)
            {
                progressBar.Value = 0;
                runButton.IsEnabled = false;
                int count = 0;

                string dir = inputFolderPath;
                IEnumerable<string> toAnonymize = Enumerable.Empty<string>();
                if (subDirCheckBox.IsChecked == false)
                {
                    toAnonymize = Directory.GetFiles(dir).Where(f => DumpSingleDicomTag(f, "0008,0060") != "fail" & !Path.GetFileName(f).Contains("_ignore"));
                }
                else
                {
                    toAnonymize = Directory.GetFiles(dir, "*", System.IO.SearchOption.AllDirectories).Where(f => DumpSingleDicomTag(f, "0008,0060") != "fail" & !Path.GetFileName(f).Contains("_ignore"));
                }
                // Dose count for the progress bar; each further Where parses every scanned file
                // again.
                int npDose = toAnonymize.Where(x => DumpSingleDicomTag(x, "0008,0060") == "RTDOSE").Count();

                this.ShowLogMsg("New Dummy-Plan creation progress has started\n");
                ProgressTextBlock.Text = "Processing Dose-Files for Dummy-Plan creation ....";
                foreach (string dose in toAnonymize.Where(x => DumpSingleDicomTag(x, "0008,0060") == "RTDOSE"))
                {
                    // The experimental branch runs only when tag 0008,1090, lowercased and without
                    // spaces, contains the matched text and the option is on.
                    if (DumpSingleDicomTag(dose, "0008,1090").ToLower().Replace(" ", "").Contains("cyberknife") && CK_CheckBox.IsChecked)
                    {
                        // A backup named "_ignore_original_<name>" is kept next to the dose, and
                        // the "_ignore" in its name keeps it out of later scans. An existing
                        // backup is left as it is, so a second run keeps the first original rather
                        // than the edited file.
                        string ignoreCopyPath = Path.Combine(Path.GetDirectoryName(dose), "_ignore_original_" + Path.GetFileName(dose));
                        if (File.Exists(ignoreCopyPath))
                        {
                            /// do nothing
                        }
                        else
                        {
                            File.Copy(dose, ignoreCopyPath);
                        }
                        // The listed elements are removed, the summation type is set to PLAN, and
                        // a one-item ReferencedRTPlanSequence pointing at a newly generated UID is
                        // added. The file is then overwritten in place. No scanned plan carries
                        // that new UID, so the steps below build a dummy for it.
                        DICOMObject dcm = DICOMObject.Read(dose);
                        dcm.Remove("300C0060");
                        dcm.Remove("300C0002");
                        dcm.Remove("30040050");
                        dcm.Remove("30040008");
                        dcm.Remove("30040040");
                        dcm.Remove("30040042");
                        dcm.FindFirst(TagHelper.DoseSummationType).DData = "PLAN";
                        string instancenum = "1.2.666.11111";

                        Sequence Sequence = new Sequence();
                        Sequence.Tag = TagHelper.ReferencedRTPlanSequence;

                        List<DICOMObject> S = new List<DICOMObject>();

                        DICOMObject O = new DICOMObject();
                        O.Add(new UniqueIdentifier(TagHelper.ReferencedSOPClassUID, "1.2.840.10008.5.1.4.1.1.481.5"));
                        O.Add(new UniqueIdentifier(TagHelper.ReferencedSOPInstanceUID, GenerateInstanceUID(instancenum)));
                        S.Add(O);

                        Sequence.SetData(S.ToArray());
                        dcm.ReplaceOrAdd(Sequence);

                        dcm.Write(dose);
                        this.ShowLogMsg(" CyberKnife-Dose " + Path.GetFileName(dose) + " was successfully converted.");
                    }


                    // count goes up before the try, so a failing dose still advances the progress
                    // bar.
                    count += 1;
                    try
                    {
                        Dicom.DicomFile dosedcm = Dicom.DicomFile.Open(dose);
                        // Takes the SOP Instance UID from the first item of the dose's
                        // ReferencedRTPlanSequence. Any exception here ends in the warning box
                        // below.
                        string refplanSOP = dosedcm.Dataset.GetSequence(DicomTag.ReferencedRTPlanSequence).First().GetString(DicomTag.ReferencedSOPInstanceUID);
                        await Task.Delay(1);
                        progressBar.Value = count * 100 / npDose;
                        bool foundplan = false;
                        // A scanned plan whose SOP Instance UID equals the reference means the
                        // dose already has its plan, and nothing is created.
                        foreach (string plan in toAnonymize.Where(x => DumpSingleDicomTag(x, "0008,0060") == "RTPLAN"))
                        {
                            DICOMObject plandcm = DICOMObject.Read(plan);
                            string planSOP = plandcm.FindFirst(TagHelper.SOPInstanceUID).DData.ToString();
                            if (refplanSOP == planSOP)
                            {
                                foundplan = true;
                                break;
                            }
                        }
                        if (!foundplan)
                        {

                            // The StructureSet is matched by frame of reference UID (0020,0052):
                            // the first RTSTRUCT whose value equals the dose's is used.
                            string ssSOP = "";
                            string doseSOP = DumpSingleDicomTag(dose, "0008,0018");
                            string doseStudyUID = DumpSingleDicomTag(dose, "0020,000D");
                            string frameUID = DumpSingleDicomTag(dose, "0020,0052");
                            bool foundss = false;
                            foreach (string ss in toAnonymize.Where(x => DumpSingleDicomTag(x, "0008,0060") == "RTSTRUCT"))
                            {
                                DICOMObject ssdcm = DICOMObject.Read(ss);
                                string refFrameUID = ssdcm.FindFirst("00200052").DData.ToString();
                                if (refFrameUID == frameUID)
                                {
                                    ssSOP = ssdcm.FindFirst(TagHelper.SOPInstanceUID).DData.ToString();
                                    foundss = true;
                                    break;
                                }
                            }
                            if (!foundss)
                            {
                                System.Windows.MessageBox.Show("No dummy-Plan for " + Path.GetFileName(dose) + " could be created because no suitable StructureSet was found.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                            }
                            else
                            {

                                // The dummy is RP_Dummy_<dose file name> in the dose's folder, and
                                // an existing one is deleted so the template copy can replace it.
                                // It sits in the scanned tree without "_ignore" in its name, so a
                                // later run finds it as the referenced plan and creates no second
                                // one.
                                string dummyFName = "RP_Dummy_" + Path.GetFileName(dose);

                                string dummyFullpath = Path.Combine(Path.GetDirectoryName(dose), dummyFName);
                                if (File.Exists(dummyFullpath))
                                    File.Delete(dummyFullpath);
                                File.Copy(this.TemplateLocationTextBox.Text, dummyFullpath);

                                DICOMObject dummydcm = DICOMObject.Read(dummyFullpath);
                                // The dummy takes the UID the dose references, so the pair links
                                // up without the dose being changed.
                                dummydcm.FindFirst(TagHelper.SOPInstanceUID).DData = refplanSOP;
                                // The label uses the counter box's current value, and the box is
                                // then incremented, so consecutive dummies get consecutive
                                // numbers.
                                dummydcm.FindFirst(TagHelper.RTPlanLabel).DData = "Dummy_" + this.DummyCount.Text;
                                this.DummyCount.Text = (int.Parse(this.DummyCount.Text) + 1).ToString();
                                dummydcm.FindFirst("00200052").DData = frameUID;
                                // These two elements are changed only when the template holds them
                                // as string elements.
                                if (dummydcm.FindFirst("300A0013") is AbstractElement<string>)
                                {
                                    dummydcm.FindFirst("300A0013").DData = doseSOP;
                                }
                                if (dummydcm.FindFirst("300A0016") is AbstractElement<string>)
                                {
                                    dummydcm.FindFirst("300A0016").DData = "PTV";
                                }
                                // Patient ID and name come from the dose, so the organize job puts
                                // the dummy in the same patient folder.
                                dummydcm.FindFirst(TagHelper.PatientID).DData = DumpSingleDicomTag(dose, "0010,0020");
                                dummydcm.FindFirst(TagHelper.PatientName).DData = DumpSingleDicomTag(dose, "0010,0010");

                                // A description naming the dose file is added only when file names
                                // are not being anonymized.
                                if (anonymizeFileNamesCheckBox.IsChecked == false)
                                {
                                    ShortText planDescr = new ShortText();
                                    planDescr.DData = "Dummy-Plan for RD-File: " + Path.GetFileNameWithoutExtension(dose);
                                    planDescr.Tag = TagHelper.RTPlanDescription;
                                    dummydcm.ReplaceOrAdd(planDescr);
                                }

                                // Replaces the template's ReferencedStructureSetSequence with a
                                // single item pointing at the matched StructureSet.
                                Sequence Sequence = new Sequence();
                                Sequence.Tag = TagHelper.ReferencedStructureSetSequence;

                                List<DICOMObject> S = new List<DICOMObject>();

                                DICOMObject O = new DICOMObject();
                                O.Add(new UniqueIdentifier(TagHelper.ReferencedSOPClassUID, "1.2.840.10008.5.1.4.1.1.481.3"));
                                O.Add(new UniqueIdentifier(TagHelper.ReferencedSOPInstanceUID, ssSOP));
                                S.Add(O);

                                Sequence.SetData(S.ToArray());

                                dummydcm.ReplaceOrAdd(Sequence);

                                // The study UID comes from the dose so that the dummy belongs to
                                // the dose's study.
                                dummydcm.FindFirst(TagHelper.StudyInstanceUID).DData = doseStudyUID;
                                dummydcm.Write(dummyFullpath);

                                this.ShowLogMsg(" Dummy-Plan for " + Path.GetFileName(dose) + " was successfully created.");
                            }
                        }
                    }
                    catch
                    {
                        // Any exception for one dose shows a warning, and the loop moves on to the
                        // next dose.
                        System.Windows.MessageBox.Show("No Dummy-Plan for " + Path.GetFileName(dose) + " could be created because of an unknown error.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    }
                }
                this.ShowLogMsg("\nDummy-Plan creation progress completed");
                // Re-enables the organize button disabled at the start.
                runButton.IsEnabled = true;

            }

        }
        /// <summary>
        /// Deletes empty folders below path, depth-first: the children are handled before their
        /// parent is checked, so a chain emptied from the bottom up is removed in one call.
        /// Example: with path\A\B empty, B is deleted, then A is found empty and deleted. path
        /// itself is never deleted.
        /// </summary>
        public void DeleteEmptyFolders(string path)
        {
            foreach (string directory in Directory.GetDirectories(path))
            {
                DeleteEmptyFolders(directory);
                if (Directory.GetFiles(directory).Length == 0 && Directory.GetDirectories(directory).Length == 0)
                {
                    Directory.Delete(directory, false);
                }
            }
        }


        /// <summary>
        /// Picks the dummy-plan template. A file is accepted only if its Modality reads RTPLAN; it
        /// is then stored in settings and the button turns green. An unreadable file or another
        /// modality shows an error and keeps the previous template.
        /// </summary>
        private void DummyFileButton_Click(object sender, RoutedEventArgs e)
        {
            VistaOpenFileDialog dialog = new VistaOpenFileDialog()
            {
                Multiselect = false,
                Title = "Select RP-Dummy-Template",
            };
            if (File.Exists(DICOmanizer_MG.Properties.Settings.Default.Dummy))
            {
                dialog.FileName = DICOmanizer_MG.Properties.Settings.Default.Dummy;
            }
            else
            {
                // Without a saved template, the dialog starts from the Desktop path.
                dialog.FileName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            dialog.Filter = "DICOM files (*.dcm)|*.dcm|All Files (*.*)|*.*";
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    DICOMObject dcm = DICOMObject.Read(dialog.FileName);
                    if (dcm.FindFirst(TagHelper.Modality).DData.ToString() == "RTPLAN")
                    {
                        this.TemplateLocationTextBox.Text = dialog.FileName;
                        DICOmanizer_MG.Properties.Settings.Default.Dummy = dialog.FileName;
                        this.ShowLogMsg("new RP-Dummy-Template: " + dialog.FileName);
                        this.ChangeDummyTemplateButton.Background = System.Windows.Media.Brushes.LawnGreen;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("The selected DICOM file does not have the required \'RTPLAN\' modality.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                    }
                }
                catch
                {
                    System.Windows.MessageBox.Show("DICOM reading failed", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// When the dummy option is ticked, colors the template button green if the template path
        /// exists and reads as RTPLAN, and red otherwise. No setting is changed.
        /// </summary>
        private void TryDummyCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (File.Exists(this.TemplateLocationTextBox.Text))
            {
                try
                {
                    DICOMObject dcm = DICOMObject.Read(this.TemplateLocationTextBox.Text);
                    if (dcm.FindFirst(TagHelper.Modality).DData.ToString() == "RTPLAN")
                    {
                        ChangeDummyTemplateButton.Background = System.Windows.Media.Brushes.LawnGreen;
                    }
                    else
                    {
                        ChangeDummyTemplateButton.Background = System.Windows.Media.Brushes.PaleVioletRed;
                    }
                }
                catch
                {
                    ChangeDummyTemplateButton.Background = System.Windows.Media.Brushes.PaleVioletRed;
                }
            }
            else
            {
                ChangeDummyTemplateButton.Background = System.Windows.Media.Brushes.PaleVioletRed;
            }
        }


        /// <summary>
        /// Uses the same picker pattern as the template picker, for an RTDOSE file stored as
        /// DevFile in settings.
        /// </summary>
        private void selectDevFileButton_Click(object sender, RoutedEventArgs e)
        {
            VistaOpenFileDialog dialog = new VistaOpenFileDialog()
            {
                Multiselect = false,
                Title = "Select Dev-File-Template",
            };
            if (File.Exists(DICOmanizer_MG.Properties.Settings.Default.DevFile))
            {
                dialog.FileName = DICOmanizer_MG.Properties.Settings.Default.DevFile;
            }
            else
            {
                dialog.FileName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            dialog.Filter = "DICOM files (*.dcm)|*.dcm|All Files (*.*)|*.*";
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    DICOMObject dcm = DICOMObject.Read(dialog.FileName);
                    if (dcm.FindFirst(TagHelper.Modality).DData.ToString() == "RTDOSE")
                    {
                        this.selectedDevFileTextBox.Text = dialog.FileName;
                        DICOmanizer_MG.Properties.Settings.Default.DevFile = dialog.FileName;
                        this.ShowLogMsg("new Dev-File-Template: " + dialog.FileName);
                        this.selectDevFileButton.Background = System.Windows.Media.Brushes.LawnGreen;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("The selected DICOM file does not have the required \'RTDOSE\' modality.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    }
                }
                catch
                {
                    System.Windows.MessageBox.Show("DICOM reading failed", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Logs the path of each file the standard input scan picks up, one per line, without
        /// changing anything.
        /// </summary>
        private void DevButton_Click(object sender, RoutedEventArgs e)
        {
            string dir = inputFolderPath;
            IEnumerable<string> toAnonymize = Enumerable.Empty<string>();
            if (subDirCheckBox.IsChecked == false)
            {
                toAnonymize = Directory.GetFiles(dir).Where(f => DumpSingleDicomTag(f, "0008,0060") != "fail" & !Path.GetFileName(f).Contains("_ignore"));
            }
            else
            {
                toAnonymize = Directory.GetFiles(dir, "*", System.IO.SearchOption.AllDirectories).Where(f => DumpSingleDicomTag(f, "0008,0060") != "fail" & !Path.GetFileName(f).Contains("_ignore"));
            }

            foreach (string file in toAnonymize)
            {
                try
                {
                    this.ShowLogMsg(file);
                }
                catch { }
            }
        }

        /// <summary>
        /// Hides the output path while output goes to the input folder.
        /// </summary>
        private void NoOutputCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.pathOutputTextBlock.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Restores outputFolderPath from the text block, which still holds the last chosen output
        /// folder, undoing the input-path override made by runButton_Click.
        /// </summary>
        private void NoOutputCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.pathOutputTextBlock.Visibility = Visibility.Visible;
            this.outputFolderPath = this.pathOutputTextBlock.Text;
        }
    }
}
