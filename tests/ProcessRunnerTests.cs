/*
 * Checks a runner that starts scons in a folder and reports through three handlers: standard
 * output lines, standard error lines and a completion event. Each test writes an SConstruct into
 * its own temporary folder, starts a run, then blocks until the completion handler stores its
 * RunWorkerCompletedEventArgs and signals an AutoResetEvent. The test then reads Result as the
 * exit code, or Error when scons could not start. Output and error lines are collected into lists
 * for later assertions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Xunit;

// One test changes PATH and another writes beside the program, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Renvador.ArmDevTool.Scons.Tests {
    /// <summary>
    /// Runs the real scons on small projects written into a temporary folder, with the runner's
    /// handlers set as the main window sets them.
    /// </summary>
    public sealed class ProcessRunnerTests : IDisposable {
        /// <summary>
        /// Builds mid.txt from in.txt and then out.txt from mid.txt, so out.txt ends up holding the
        /// text of in.txt.
        /// </summary>
        private const string _TwoTargets =
            "Command('mid.txt', 'in.txt', Copy('$TARGET', '$SOURCE'))\n" +
            "Command('out.txt', 'mid.txt', Copy('$TARGET', '$SOURCE'))\n";

        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own random folder,
        /// runner and lists.
        /// </summary>
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly ProcessRunner _Runner = new ProcessRunner();
        private readonly List<string> _Out = new List<string>();
        private readonly List<string> _Err = new List<string>();
        /// <summary>
        /// Starts unset. It resets itself after each wait, so a test can wait on one run and then
        /// on another.
        /// </summary>
        private readonly AutoResetEvent _Finished = new AutoResetEvent(false);
        /// <summary>
        /// Set by the handler before it signals, and read only after the wait returns.
        /// </summary>
        private RunWorkerCompletedEventArgs _Completion;

        public ProcessRunnerTests() {
            Directory.CreateDirectory(_Folder);
            File.WriteAllText(Path.Combine(_Folder, "in.txt"), "made from in.txt");
            _Runner.SetOutFuncHandler((sender, e) => _Add(_Out, e.Data));
            _Runner.SetErrFuncHandler((sender, e) => _Add(_Err, e.Data));
            _Runner.SetOperationFinishedHandler(_OnFinished);
        }

        public void Dispose() {
            Directory.Delete(_Folder, true);
        }

        [Fact]
        public void BuildMakesBothTargetsAndStreamsOutput() {
            _Write(_TwoTargets);

            // True only means the run began; its outcome arrives later through the completion
            // handler.
            Assert.True(_Runner.DoBuild(_Folder, 2));

            Assert.Equal(0, _Wait().Result);
            Assert.Equal("made from in.txt", File.ReadAllText(Path.Combine(_Folder, "out.txt")));
            Assert.True(File.Exists(Path.Combine(_Folder, "mid.txt")));
            Assert.Contains("scons: done building targets.", _Out);
        }

        [Fact]
        public void CleanRemovesTheOutputs() {
            _Build();

            // Here the initialize run removes what the build made, and scons reports each removal
            // on standard output.
            Assert.True(_Runner.DoInitialize(_Folder, 2));

            Assert.Equal(0, _Wait().Result);
            Assert.False(File.Exists(Path.Combine(_Folder, "out.txt")));
            Assert.False(File.Exists(Path.Combine(_Folder, "mid.txt")));
            Assert.Contains("Removed out.txt", _Out);
        }

        [Fact]
        public void ConfigureCleansThenBuildsFromTheCompletion() {
            _Build();
            _Out.Clear();
            bool initWorked = true;
            bool buildStarted = false;
            // The first completion, from the clean, starts the build inside the handler and
            // returns without signalling, so the wait below wakes only when the build finishes.
            _Runner.SetOperationFinishedHandler((sender, e) => {
                if (initWorked) {
                    initWorked = false;
                    buildStarted = _Runner.DoBuild(_Folder, 2);
                    return;
                }
                _OnFinished(sender, e);
            });

            Assert.True(_Runner.DoInitialize(_Folder, 2));

            Assert.Equal(0, _Wait().Result);
            Assert.True(buildStarted);
            Assert.True(File.Exists(Path.Combine(_Folder, "out.txt")));
            // Needs both lines present, with the removal before the build's done line; a missing
            // removal gives -1 and fails the range.
            Assert.InRange(_Out.IndexOf("Removed out.txt"), 0, _Out.IndexOf("scons: done building targets."));
        }

        [Fact]
        public void StartIsRefusedWithoutAnExistingFolderOrWhileRunning() {
            Assert.False(_Runner.DoBuild(string.Empty, 1));
            Assert.False(_Runner.DoInitialize(Path.Combine(_Folder, "missing"), 1));
            _Write(_TwoTargets);

            Assert.True(_Runner.DoBuild(_Folder, 1));
            // While a run is busy, both starts are refused. The wait lets the run end before
            // Dispose deletes the folder.
            Assert.False(_Runner.DoInitialize(_Folder, 1));
            Assert.False(_Runner.DoBuild(_Folder, 1));

            Assert.Equal(0, _Wait().Result);
        }

        [Fact]
        public void FailedRunReportsStandardErrorAndExitCode() {
            _Write("import sys\n" +
                "def fail(target, source, env):\n" +
                "    sys.stderr.write('cannot make it\\n')\n" +
                "    return 1\n" +
                "Command('out.txt', 'in.txt', fail)\n");

            Assert.True(_Runner.DoBuild(_Folder, 1));

            // The action returning 1 makes scons fail, so Result holds a non-zero exit code and
            // the action's stderr text reaches _Err.
            Assert.NotEqual(0, _Wait().Result);
            Assert.Contains("cannot make it", _Err);
        }

        [Fact]
        public void RunThatCannotStartSconsEndsInError() {
            string path = Environment.GetEnvironmentVariable("PATH");
            // A PATH holding only the test folder leaves scons unfindable. The start is still
            // accepted, and the failure comes back as Error. PATH is restored in finally so later
            // tests can find scons.
            Environment.SetEnvironmentVariable("PATH", _Folder);
            try {
                Assert.True(_Runner.DoBuild(_Folder, 1));
                Assert.NotNull(_Wait().Error);
            } finally {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void SettingFilesAreFoundBesideTheProgramOnly() {
            // The runner reads these beside the program at construction, so each check uses a new
            // runner. Empty files are written because only their presence is looked at.
            string scons = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scons.setting");
            string geksc = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "geksc.setting");
            File.Delete(scons);
            File.Delete(geksc);
            ProcessRunner runner = new ProcessRunner();
            Assert.Null(runner.SconsSettingFile);
            Assert.Null(runner.GekscSettingFile);

            File.WriteAllText(scons, string.Empty);
            File.WriteAllText(geksc, string.Empty);
            try {
                runner = new ProcessRunner();
                Assert.Equal(scons, runner.SconsSettingFile);
                Assert.Equal(geksc, runner.GekscSettingFile);
            } finally {
                File.Delete(scons);
                File.Delete(geksc);
            }
        }

        private void _Build() {
            _Write(_TwoTargets);
            Assert.True(_Runner.DoBuild(_Folder, 2));
            Assert.Equal(0, _Wait().Result);
            Assert.True(File.Exists(Path.Combine(_Folder, "out.txt")));
        }

        private void _Write(string sconstruct) {
            File.WriteAllText(Path.Combine(_Folder, "SConstruct"), sconstruct);
        }

        private void _OnFinished(object sender, RunWorkerCompletedEventArgs e) {
            _Completion = e;
            _Finished.Set();
        }

        private RunWorkerCompletedEventArgs _Wait() {
            // A hung scons fails the test after two minutes instead of blocking the whole run.
            Assert.True(_Finished.WaitOne(TimeSpan.FromMinutes(2)), "the run did not finish");
            return _Completion;
        }

        /// <summary>
        /// Null data is skipped. The lock keeps handler calls made off the test thread from adding
        /// at the same time.
        /// </summary>
        private static void _Add(List<string> lines, string line) {
            if (null != line) {
                lock (lines) {
                    lines.Add(line);
                }
            }
        }
    }
}
