/*
 * Runs scons in a project folder on a BackgroundWorker, one run at a time, and passes its output
 * lines and its end on to handlers set from outside. _Start checks the folder and hands a
 * RunArguments to _DoWork. _DoWork starts the process, hooks the stored output handlers, waits
 * with a time-out and returns the exit code. The worker then raises _RunWorkerCompleted, which
 * forwards to the finish handler. The handlers must be set before a run starts, since _DoWork
 * attaches the values current at that moment.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Renvador.ArmDevTool.Scons {
    
    /// <summary>
    /// Launcher 実行して、標準出力と標準エラー出力 キャプチャするクラスです。
    /// </summary>
    public sealed partial class ProcessRunner {
        // A run that outlasts this many milliseconds (one hour) is killed.
        private const int _Timeout = 60 * 60 * 1000;
        private readonly BackgroundWorker _Worker;
        /// <summary>
        /// Written by _Start before the worker starts, and read by _DoWork on the worker thread.
        /// </summary>
        private string _ProjectPath;
        /// <summary>
        /// Raised on the process's reader threads, not the caller's thread, once per redirected
        /// line.
        /// </summary>
        private DataReceivedEventHandler _StdOutDataReceived;
        private DataReceivedEventHandler _StdErrDataReceived;
        private RunWorkerCompletedEventHandler _OperationFinished;
        private string _SconsSettingFile;
        private string _GekscSettingFile;

        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ProcessRunner() {
            _ReadSettingFile();
            _Worker = new BackgroundWorker();
            _Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_RunWorkerCompleted);
            _Worker.DoWork += new DoWorkEventHandler(_DoWork);
        }

        public string SconsSettingFile {
            get {
                return _SconsSettingFile;
            }
        }

        public string GekscSettingFile {
            get {
                return _GekscSettingFile;
            }
        }

        public void SetOutFuncHandler(DataReceivedEventHandler handler) {
            _StdOutDataReceived = handler;
        }

        public void SetErrFuncHandler(DataReceivedEventHandler handler) {
            _StdErrDataReceived = handler;
        }

        public void SetOperationFinishedHandler(RunWorkerCompletedEventHandler handler) {
            _OperationFinished = handler;
        }

        /// <summary>
        /// Builds the default targets with the given number of parallel jobs.
        /// </summary>
        public bool DoBuild(string projectPath, int processors) {
            return _Start(projectPath, string.Format("-j{0}", processors), "build");
        }

        /// <summary>
        /// Cleans the project's targets.
        /// </summary>
        public bool DoInitialize(string projectPath, int processors) {
            // With 4 processors this passes "-j4 -c", while DoBuild passes "-j4" alone.
            return _Start(projectPath, string.Format("-j{0} -c", processors), "clean");
        }

        private bool _Start(string projectPath, string target, string label) {
            // The IsBusy check keeps RunWorkerAsync from throwing on a second start. All three
            // cases give false with nothing started.
            if (_Worker.IsBusy || string.IsNullOrEmpty(projectPath) || !Directory.Exists(projectPath)) {
                return false;
            }
            _ProjectPath = projectPath;
            RunArguments arguments = new RunArguments();
            arguments.Target = target;
            arguments.Timeout = _Timeout;
            arguments.Label = label;
            _Worker.RunWorkerAsync(arguments);
            return true;
        }

        private void _DoWork(object sender, DoWorkEventArgs e) {
            RunArguments arguments = (RunArguments)e.Argument;
            using (Process process = new Process()) {
                // With UseShellExecute off, which redirection needs, "scons" is looked up as a
                // program on the path. The handlers are attached before Start, and reading begins
                // after it.
                process.StartInfo = new ProcessStartInfo("scons", arguments.Target);
                process.StartInfo.WorkingDirectory = _ProjectPath;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.OutputDataReceived += _StdOutDataReceived;
                process.ErrorDataReceived += _StdErrDataReceived;
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // A run that outlasts the limit is killed, and the TimeoutException reaches the
                // finish handler as the completion's Error rather than a Result.
                if (!process.WaitForExit(arguments.Timeout)) {
                    process.Kill();
                    throw new TimeoutException(string.Format("scons {0} did not end within {1} ms.", arguments.Label, arguments.Timeout));
                }
                // Waits once more without a limit so the last redirected lines are handed on.
                process.WaitForExit();
                // The exit code becomes the completion's Result; a non-zero code is not raised as
                // an error.
                e.Result = process.ExitCode;
            }
        }

        private void _RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (null != _OperationFinished) {
                _OperationFinished(sender, e);
            }
        }

        /// <summary>
        /// A relative setting-file name is taken from the program's folder; a file that is not
        /// there leaves its path null.
        /// </summary>
        private void _ReadSettingFile() {
            _SconsSettingFile = _FindSettingFile(Properties.Settings.Default.SconsSettingFile);
            _GekscSettingFile = _FindSettingFile(Properties.Settings.Default.GekscSettingFile);
        }

        private static string _FindSettingFile(string name) {
            string path = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name));
            // Path.Combine keeps a rooted name as it is, so only relative names are placed under
            // the program folder, and GetFullPath resolves any .. parts.
            return File.Exists(path) ? path : null;
        }

        /// <summary>
        /// Label names the run only in the time-out message.
        /// </summary>
        private sealed class RunArguments {
            public string Target;
            public int Timeout;
            public string Label;
        }
    }
}
