/*
 * Window that lets the user pick a project folder and a job count, then runs a build, a clean, or
 * a clean followed by a build through one ProcessRunner. Each click goes through _Run, which
 * disables the action and option groups and starts the runner. Output lines and the finish notice
 * are raised off the UI thread and are marshalled back through the Dispatcher before they touch
 * the status box. The _BuildAfterInitialize flag carries the clean-then-build chain from the click
 * to the finish handler.
 */
using Renvador.ArmDevTool.Scons.Properties;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;

namespace Renvador.ArmDevTool.Scons {
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public sealed partial class MainWindow : Window {
        private readonly ProcessRunner _Runner;
        /// <summary>
        /// When true, the next finish notice starts a build instead of reporting. It is set only by
        /// the Configure click, and it is cleared by _Run on a failed start or by the finish
        /// handler once used.
        /// </summary>
        private bool _BuildAfterInitialize;

        public MainWindow() {
            InitializeComponent();
            // The runner must exist before _InitLiteral, which reads its setting-file paths for
            // the labels.
            _Runner = new ProcessRunner();
            _Runner.SetOutFuncHandler(UcStatusBox1_StdOutEventHandler);
            _Runner.SetErrFuncHandler(UcStatusBox1_StdErrEventHandler);
            _Runner.SetOperationFinishedHandler(UcStatusBox1_OperationFinished);
            _InitLiteral();
            _InitUi();
            _BuildAfterInitialize = false;
        }

        private void UcStatusBox1_OperationFinished(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
            try {
                if (this.Dispatcher.Thread != Thread.CurrentThread) {
                    this.Dispatcher.Invoke(new System.ComponentModel.RunWorkerCompletedEventHandler
                        (this.UcStatusBox1_OperationFinished), new object[] {
                    sender,
                    e});
                } else {
                    // This is checked before the error, so a clean that ended in an error or a
                    // time-out still chains the build with the current path and job count. The
                    // groups stay disabled through that build, and the finally block still runs.
                    if (_BuildAfterInitialize) {
                        _BuildAfterInitialize = false;
                        _Runner.DoBuild(_ProjectPath, _Processors);
                        return;
                    }
                    // On error only the message and the end line are shown, and the groups are
                    // re-enabled here before the return skips the result and output lines.
                    if (e.Error != null) {
                        statusBox.AppendText(System.Windows.Media.Brushes.Red, e.Error.Message);
                        statusBox.AppendText(Brushes.Blue, StringResources.UiStringMessageBoxEnd);
                        actionsGroup.IsEnabled = true;
                        optionsGroup.IsEnabled = true;
                        return;
                    }
                    // Error is handled first because RunWorkerCompletedEventArgs.Result throws
                    // when Error is set. Result holds the scons exit code from _DoWork, and a
                    // non-zero code is reported here as a result, not as an error.
                    if (e.Result != null) {
                        statusBox.AppendText(Brushes.Blue, string.Format(StringResources.UiStringMessageBoxResult, e.Result));
                    }
                    if (e.UserState != null) {
                        statusBox.AppendText(Brushes.Blue, string.Format(StringResources.UiStringMessageBoxOutput, e.UserState));
                    }
                    statusBox.AppendText(Brushes.Blue, StringResources.UiStringMessageBoxEnd);
                }
                actionsGroup.IsEnabled = true;
                optionsGroup.IsEnabled = true;
            } finally {
                GC.Collect();
            }
        }

        private void UcStatusBox1_StdErrEventHandler(object sender, System.Diagnostics.DataReceivedEventArgs e) {
            if (this.Dispatcher.Thread != Thread.CurrentThread) {
                this.Dispatcher.Invoke(new System.Diagnostics.DataReceivedEventHandler(this.UcStatusBox1_StdErrEventHandler), new object[] {
                sender,
                e});
                return;
            }

            // Empty lines are dropped, including the null Data that marks the end of the
            // redirected stream.
            if (string.IsNullOrEmpty(e.Data)) {
                return;
            }
            
            statusBox.AppendText(Brushes.Red, e.Data);
        }

        private void UcStatusBox1_StdOutEventHandler(object sender, System.Diagnostics.DataReceivedEventArgs e) {
            if (this.Dispatcher.Thread != Thread.CurrentThread) {
                this.Dispatcher.Invoke(new System.Diagnostics.DataReceivedEventHandler(UcStatusBox1_StdOutEventHandler), new object[] {
                sender,
                e});
                return;
            }

            if (string.IsNullOrEmpty(e.Data)) {
                return;
            }
            // IsChecked is a nullable bool, so output shows only when the box is plainly
            // unchecked. A checked or indeterminate box hides standard output, while error lines
            // still show.
            if (false == logCheckBox.IsChecked)
                statusBox.AppendLine(e.Data);
        }

        /// <summary>
        /// The groups are disabled before starting and stay disabled only if the run started; on
        /// failure they are re-enabled at once so the user can retry, and no follow-on build of a
        /// Configure is left pending.
        /// </summary>
        private void _Run(Func<string, int, bool> run, string message) {
            actionsGroup.IsEnabled = false;
            optionsGroup.IsEnabled = false;
            statusBox.ClearText();
            // The runner returns false without starting when a run is already in progress or the
            // path is empty or not an existing folder.
            bool result = run(_ProjectPath, _Processors);

            if (result) {
                statusBox.AppendText(Brushes.Blue, string.Format(StringResources.UiStringMessageBeginOperation, message));
            } else {
                statusBox.AppendText(Brushes.Red, string.Format(StringResources.UiStringMessageCanNotSuchOperation, message));
                _BuildAfterInitialize = false;
            }
            actionsGroup.IsEnabled = !result;
            optionsGroup.IsEnabled = !result;
        }

        private void ButtonDirs_Click(object sender, RoutedEventArgs e) {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = StringResources.UiStringButtonShowFolder;
            dialog.ShowNewFolderButton = false;
            // The dialog opens at the typed path, and only OK replaces it, so cancelling keeps the
            // text.
            dialog.SelectedPath = pathTextBox.Text;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                pathTextBox.Text = dialog.SelectedPath;
            }
        }

        private void ButtonBuild_Click(object sender, RoutedEventArgs e) {
            _Run(_Runner.DoBuild, StringResources.UiStringMenuItemNameBuild);
        }

        private void ButtonConfigure_Click(object sender, RoutedEventArgs e) {
            // The flag is set before _Run so that the end of this clean starts a build. The same
            // runner call without the flag, as in ButtonAlclean_Click, only cleans.
            _BuildAfterInitialize = true;
            _Run(_Runner.DoInitialize, StringResources.UiStringMenuItemNameConfigure);
        }

        private void ButtonAlclean_Click(object sender, RoutedEventArgs e) {
            _Run(_Runner.DoInitialize, StringResources.UiStringMenuItemNameAlclean);
        }

        private void _InitUi() {
            int processors = Environment.ProcessorCount;
            threadCountBox.Items.Clear();
            // One entry is offered per logical processor, with item i meaning i + 1 jobs. With 4
            // processors the list holds 1 to 4, and index 0 is selected, giving -j1.
            for (int i = 0; i < processors; i++) {
                System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();
                item.Content = string.Format(StringResources.UiStringSelectProcessors, i + 1);
                threadCountBox.Items.Add(item);
            }
            threadCountBox.SelectedIndex = 0;
        }

        private void _InitLiteral() {
            alsdkVersionLabel.Content = _GetVersion(StringResources.UiStringLabelCurrentAlsdk);
            gekoVersionLabel.Content = _GetVersion(StringResources.UiStringLabelCurrentGeko);
            if (null == _Runner) {
                sconsSettingFileLabel.Content = StringResources.UiStringLabelInvalidSettingFile;
                gekscSettingFileLabel.Content = StringResources.UiStringLabelInvalidSettingFile2;
            } else {
                // A null path, which the runner keeps when the setting file is not found, shows
                // the invalid-setting text instead of the formatted path.
                sconsSettingFileLabel.Content = string.IsNullOrEmpty(_Runner.SconsSettingFile)
                    ? StringResources.UiStringLabelInvalidSettingFile : string.Format(StringResources.UiStringLabelAlcompiler, _Runner.SconsSettingFile);
                gekscSettingFileLabel.Content = string.IsNullOrEmpty(_Runner.GekscSettingFile)
                    ? StringResources.UiStringLabelInvalidSettingFile2 : string.Format(StringResources.UiStringLabelGeksc, _Runner.GekscSettingFile);
            }
        }

        private static string _GetVersion(string sdkName) {
            Regex strictRegex = new Regex(@"[0-9]+\.[0-9]+\.[0-9]+V[0-9]+\.[0-9]+\.[0-9]+");
            Regex looseRegex = new Regex(@"[0-9]+.[0-9]+.[0-9]+.V[0-9]+.[0-9]+.[0-9]+");
            // The loose pattern, where each dot matches any character, is tried first. It needs
            // one character between the third number and V, so 1.2.3_V4.5.6 matches, while
            // 1.2.3V4.5.6 matches only the strict pattern. With no match the result is the empty
            // string.
            string ver = looseRegex.Match(sdkName).Value;
            if (string.IsNullOrEmpty(ver)) {
                ver = strictRegex.Match(sdkName).Value;
            }
            return ver;
        }

        private string _ProjectPath {
            get {
                // The text is passed on unchecked; ProcessRunner._Start checks that it names an
                // existing folder.
                return pathTextBox.Text;
            }
        }

        private int _Processors {
            get {
                // SelectedIndex is -1 when nothing is selected, which still yields one job.
                return threadCountBox.SelectedIndex + 1;
            }
        }
    }
}
