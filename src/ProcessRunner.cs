using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Renvador.ArmDevTool.Scons {
    
    /// <summary>
    /// Launcher 実行して、標準出力と標準エラー出力 キャプチャするクラスです。
    /// </summary>
    public sealed partial class ProcessRunner {
        private readonly BackgroundWorker _Workder;
        private string _ProjectPath;
        private DataReceivedEventHandler _StdOutRecivedEventData;
        private DataReceivedEventHandler _StdErrRecivedEventData;
        private RunWorkerCompletedEventHandler _OperationFinished;
        private string _SconsSettingFile;
        private string _GekscSettingFile;

        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ProcessRunner() {
            // The setting-file paths are read before the worker exists, so the window can show
            // them right after construction.
            _ReadSettingFile();
            _Workder = new BackgroundWorker();
            _Workder.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_RunWorkerCompleted);
            _Workder.DoWork += new DoWorkEventHandler(_DoWork);
        }

        /// <summary>
        /// Per-run values handed to the background worker.
        /// </summary>
        private sealed class RunArguments {
            public string Target;
            public int Timeout;
            public string Label;
        }
    }
}
