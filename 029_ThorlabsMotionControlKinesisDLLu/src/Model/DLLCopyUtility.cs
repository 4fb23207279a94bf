/*
 * Copies a set of named files from one folder to another, asking the user through WPF message
 * boxes what to do when a target already exists or a copy fails. CopyFiles resets the shared
 * _overwrite flag, then calls CopyFile once per name and tallies each CopyResult. An Error or
 * Aborted result ends the batch at once, and files already copied stay in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Thorlabs.MotionControl.Kinesis.DLLutility.Model
{
    using Thorlabs.MotionControl.Tools.Common;
    public class DLLCopyUtility
    {

        /// <summary>
        /// Outcome of one file copy; CopyFiles counts Success and Skipped and stops the whole batch
        /// on Error or Aborted.
        /// </summary>
        public enum CopyResult
        {
            Success,
            Skipped,
            Aborted,
            Error
        }

        public enum ProjectTypes
        {
            [StringValue("C/C++")]
            CPP,
            [StringValue("Matlab")]
            MatLab,
            [StringValue("Python")]
            Python,
            [StringValue(".Net (no UI)")]
            Net,
            [StringValue(".Net (with WinForms UI")]
            WinForms,
            [StringValue(".Net (with WPF UI")]
            WPF,
            [StringValue("LabView (no UI)")]
            LabView,
            [StringValue("LabView (with UI)")]
            LabViewUI
        }

        /// <summary>
        /// Set when the user answers Yes to one overwrite prompt, so every later existing target in
        /// the same CopyFiles batch is replaced without asking again.
        /// </summary>
        private bool _overwrite = false;

        /// <summary>
        /// Static, so it needs no instance and ignores _overwrite; returns false when no file
        /// exists at the combined path, including when the folder itself is missing.
        /// </summary>
        public static bool VerifyDevice(string path, string filename)
        {
            return File.Exists(Path.Combine(path, filename));
        }

       private CopyResult CopyFile(string sourceFile, string destinationFile)
        {
            try
            {
                if (File.Exists(destinationFile) && !this._overwrite)
                {
                    MessageBoxResult result = MessageBox.Show(destinationFile + " already exists." + Environment.NewLine + "Overwrite Yes or No","File already exists", MessageBoxButton.YesNoCancel);

                    switch (result)
                    {
                        case MessageBoxResult.Yes:
                            // No early return here, so control falls through to File.Copy below.
                            _overwrite = true;
                            break;
                        case MessageBoxResult.No:
                            return CopyResult.Skipped;
                        case MessageBoxResult.Cancel:
                            return CopyResult.Aborted;
                        default:
                            break;
                    }
                }

                // Overwrite is passed as true because the prompt above has already decided whether
                // an existing target may be replaced.
                File.Copy(sourceFile, destinationFile, true);
            }
            catch (DirectoryNotFoundException)
            {
                MessageBox.Show("Directory does not exist", "File copy error");
                return CopyResult.Error;
            }
            catch (FileNotFoundException)
            {
                // A missing source lets the user choose: Yes counts it as skipped and the batch
                // goes on, No returns Error and ends the batch.
                return MessageBox.Show(sourceFile + "Does not exist" + Environment.NewLine + "Continue Yes or No", "File copy error", MessageBoxButton.YesNo) == MessageBoxResult.Yes ? CopyResult.Skipped : CopyResult.Error;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unexpected error:" + Environment.NewLine + ex.Message, "File copy error");
                return CopyResult.Error;
            }



            return CopyResult.Success;
        }

        public string CopyFiles(string sourcePath, string destinationPath, HashSet<string> filenames)
        {
            int skipped = 0;
            int copied = 0;
            // Reset per batch so a Yes given during an earlier call does not silently overwrite
            // files in this one.
            _overwrite = false;

            foreach (var filename in filenames)
            {
                CopyResult result = CopyFile(Path.Combine(sourcePath, filename), Path.Combine(destinationPath, filename));

                switch (result)
                {
                    case CopyResult.Success:
                        copied++;
                        break;
                    case CopyResult.Skipped:
                        skipped++;
                        break;
                    case CopyResult.Error:
                    case CopyResult.Aborted:
                        // Returns null instead of a summary, so a caller can tell a stopped batch
                        // from a finished one.
                        return null;
                    default:
                        continue;
                }
            }

            // For example, 4 names where 3 copy and 1 is skipped give "3 files copied and 1 files
            // skipped"; an empty set gives 0 and 0.
            return "Copy completed" + Environment.NewLine + $"{copied} files copied and {skipped} files skipped";
        }
    }
}
