/*
 * Builds and runs a robocopy command that copies one directory tree into another. Copy checks that
 * both directories exist, then hands the two quoted paths plus the switches from GenerateSwitches
 * to a Shell process. All settings are read at the moment Copy is called, so they must be set
 * before it.
 */
using System.Text;

namespace Selmelio.Core
{
    public class RoboCopier
    {
        public int WaitBeforeRetry { get; set; } = 1;
        public bool OpenInSeparateWindow { get; set; } = true;

        public List<string> ExcludedFileNames { get; set; } = new();
        public List<string> ExcludedDirectoryNames { get; set; } = new();

        public Action<string> Output { get; set; } = Console.WriteLine;

        public RoboCopier(DirectoryInfo source, DirectoryInfo target)
        {
            this.SourceDirectory = source;
            this.TargetDirectory = target;
        }

        public DirectoryInfo SourceDirectory { get; }
        public DirectoryInfo TargetDirectory { get; }

        public int Retries { get; set; }

        public bool IsPurgeEnabled { get; set; }

        public bool Copy(out string errorMessage)
        {
            if (!this.SourceDirectory.Exists)
            {
                errorMessage = "Source directory does not exist.";
                return false;
            }

            if (!this.TargetDirectory.Exists)
            {
                errorMessage = "Target directory does not exist.";
                return false;
            }

            Shell shell = new Shell("robocopy.exe", $"{Quote(this.SourceDirectory.ToString())} {Quote(this.TargetDirectory.ToString())} {GenerateSwitches()}");
            // With a separate window the process gets its own console and Output is not used.
            // Otherwise it runs hidden and its output is passed to Output.
            if (this.OpenInSeparateWindow)
            {
                shell.CreateNoWindow = false;
                shell.UseShellExecute = true;
            }
            else
            {
                shell.CreateNoWindow = true;
                shell.UseShellExecute = false;
                shell.Output = this.Output;
            }
            shell.Execute();

            // Success here means only that both directories existed and the command was run;
            // robocopy's own result is not read.
            errorMessage = null;
            return true;
        }

        string GenerateSwitches()
        {
            StringBuilder retval = new StringBuilder();

            // With the defaults this yields " /R:0 /W:1 /XO /E", meaning no retries, a one-second
            // wait between retries, files older than their target copy skipped, and subdirectories
            // copied, including empty ones.
            retval.Append($" /R:{Retries}");
            retval.Append($" /W:{WaitBeforeRetry}");
            retval.Append(" /XO");

            // /MIR also deletes target files and folders that are missing from the source, which
            // /E never does.
            if (IsPurgeEnabled)
                retval.Append(" /MIR");
            else
                retval.Append(" /E");

            if (ExcludedFileNames.Any())
                retval.Append($" /XF {string.Join(" ", ExcludedFileNames.Select(Quote))}");

            if (ExcludedDirectoryNames.Any())
                retval.Append($" /XD {string.Join(" ", ExcludedDirectoryNames.Select(Quote))}");

            return retval.ToString();
        }

        static string Quote(string value)
        {
            // Embedded double quotes are dropped, and a null value becomes an empty quoted string.
            value = (value ?? string.Empty).Replace("\"", string.Empty);
            // A trailing backslash would escape the closing quote under Windows argument parsing,
            // so it is doubled: C:\Data\ becomes "C:\Data\\".
            if (value.EndsWith("\\"))
                value += "\\";
            return "\"" + value + "\"";
        }
    }
}
