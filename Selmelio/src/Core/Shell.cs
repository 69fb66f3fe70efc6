using System;
using System.Diagnostics;

namespace Selmelio.Core
{
    public class Shell
    {
        public string Exe { get; }
        public string Args { get; }

        // e.g. Shell.Execute("ping", "127.0.0.1");
        // may throw an exception
        public static void Execute(string exe, string args)
        {
            var process = new Shell(exe, args);
            process.Execute();
        }

        public bool WaitForExit { get; set; } = true;
        public string WorkingDirectory { get; set; } = string.Empty; // e.g. C:\msh\ or ThisAssembly.Directory.FullName; (don't escape with double-quotes!);

        // no terminal is not terminaled in mono-windows
        public bool CreateNoWindow { get; set; } = true;
        public bool IsStandardOutputEnabled { get; set; } = true;
        public bool IsErrorOutputEnabled { get; set; } = true;
        public Action<string> Output { get; set; } = Console.WriteLine;
        public ProcessPriorityClass Priority { get; set; } = ProcessPriorityClass.Normal;

        private int? ProcessId; // nullable because not all systems use it

		public Shell(string exe, string args)
        {
            Exe = exe;
            // Only a path with spaces is quoted; a plain program name is passed as it is, and a
            // value that already starts with a double quote is left alone.
            if (Exe.Left(1) != "\"" && Exe.Contains(' ')) // do not re-escape
            {
                Exe = "\"" + Exe + "\""; // escape with double-quotes in case there are spaces in names
            }

            Args = args;
        }

        public bool UseShellExecute { get; set; }

        public int ExitCode { get; private set; } = default;
        /// <summary>
        /// Failures are written to the console rather than thrown; callers that need to react
        /// should use the overload with an error message.
        /// </summary>
        public void Execute()
        {
            if (Execute(out var error) == false) Console.WriteLine(error); // may throw an exception
        }

        public bool Execute(out string errorMessage)
        {
            try
            {
                // Output cannot be redirected while the shell starts the process, so both redirect
                // flags are switched off here and stay off on this instance afterwards.
                if (UseShellExecute) IsStandardOutputEnabled = IsErrorOutputEnabled = false; // can't do it when we use shell execute

                var psi = new ProcessStartInfo
                {
                    FileName = Exe.Trim('"'), // .NET quotes the file name itself where the platform needs it
                    CreateNoWindow = CreateNoWindow,
                    UseShellExecute = UseShellExecute, // if useshell = true, windows will open new window, controls won't be captured
                    RedirectStandardOutput = IsStandardOutputEnabled,
                    RedirectStandardError = IsErrorOutputEnabled
                };
                if (Args.IsEmpty() == false) psi.Arguments = Args;
                if (WorkingDirectory.IsEmpty() == false) psi.WorkingDirectory = WorkingDirectory; // e.g. C:\msh\

                using var p = new Process
                {
                    StartInfo = psi,
                    EnableRaisingEvents = true
                };

                if (IsStandardOutputEnabled) p.OutputDataReceived += StandardOutput;
                if (IsErrorOutputEnabled) p.ErrorDataReceived += ErrorOutput;

                p.Start();
                // The id is only needed by Kill; failing to read it is logged and the run carries
                // on.
                try { ProcessId = p.Id; } catch (Exception ex) { Console.WriteLine("Error getting processid because " + ex.Message); } // linux not supported

                // Asynchronous reading must begin after Start, and the handlers must be attached
                // before it, or early lines are lost.
                if (IsStandardOutputEnabled) p.BeginOutputReadLine();
                if (IsErrorOutputEnabled) p.BeginErrorReadLine();

                // When WaitForExit is false, ExitCode keeps its previous value and the call
                // returns as soon as the process has started.
                if (WaitForExit)
                {
                    p.WaitForExit(); // default behaviour is to wait for the program to finish
                    ExitCode = p.ExitCode;
                }

                errorMessage = null;
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = "exe=" + Exe + ", args=" + Args + ", ex=" + ex;
                return false;
            }
        }

        /// <summary>
        /// Null data marks the end of the stream, and blank lines are dropped; standard output and
        /// error both go to the same Output action.
        /// </summary>
        private void StandardOutput(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null) return;
            if (e.Data.Trim() != "") Output(e.Data);
        }

        private void ErrorOutput(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null) return;
            if (e.Data.Trim() != "") Output(e.Data);
        }

        /// <summary>
        /// Even when a process is found, this never kills it and always returns false.
        /// </summary>
        public bool Kill(out string errorMessage)
        {
            if (ProcessId.HasValue == false)
            {
                errorMessage = "the process has not been initialized (no processid has been set)";
                return false;
            }

            // A process that has already exited is not found, and the lookup throws.
            Process process;
            try { process = Process.GetProcessById(ProcessId.Value); } catch (ArgumentException) { process = null; }
            if (process == null)
            {
                errorMessage = "could not kill the process because could not find the process";
                return false;
            }

            errorMessage = "process.Kill() is not available on this platform";
            return false;
        }
	}
}
