/*
 * Status box that shows log messages in a flow document, one paragraph per message, scrolled to
 * the newest line. The context-menu clear empties it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace Renvador.ArmDevTool.Scons {
    /// <summary>
    /// UiLibUcStatusBox.xaml の相互作用ロジック
    /// </summary>
    public sealed partial class UiLibUcStatusBox : System.Windows.Controls.UserControl {
        public UiLibUcStatusBox() {
            InitializeComponent();
            // The box starts with an empty document whatever blocks the markup holds.
            document.Blocks.Clear();
        }

        public void AppendText(System.Windows.Media.Brush brush, string log) {
            if (null == brush) {
                brush = Brushes.Black;
            }

            // ステータスボックスに表示するメッセージを装飾する。
            Run run = new Run();
            Run runLine = new Run();
            run.Text = log;
            runLine.Text = "\r\n";
            // Each effect covers its whole run, from position 0 for int.MaxValue characters. The
            // message takes the given brush, and its trailing line break is always blue.
            TextEffect effLine = new TextEffect(null, Brushes.Blue, null, 0, int.MaxValue);
            TextEffect effMessage = new TextEffect(null, brush, null, 0, int.MaxValue);
            run.TextEffects.Add(effMessage);
            runLine.TextEffects.Add(effLine);

            // 装飾したメッセージを1行のテキストとして構築する。
            Paragraph paragraph = new Paragraph(run);
            // Zero margin keeps messages on adjacent lines instead of the default paragraph
            // spacing.
            paragraph.Margin = new Thickness(0, 0, 0, 0);
            paragraph.Inlines.Add(runLine);

            // ステータスボックスにメッセージを表示する。
            document.Blocks.Add(paragraph);

            // メッセージをスクロールして最終行へ持ってくる。
            textView.ScrollToEnd();
        }

        /// <summary>
        /// ログメッセージを表示する。
        /// </summary>
        /// <param name="log">ログメッセージ</param>
        public void AppendLine(string log) {
            // 色を指定しない場合は、黒色で表示する。
            AppendText(Brushes.Black, log);
        }

        /// <summary>
        /// 段落テキストを表示する。
        /// </summary>
        /// <param name="paragraph">段落テキスト</param>
        public void AppendParagraph(Paragraph paragraph) {
            document.Blocks.Add(paragraph);
            textView.ScrollToEnd();
        }

        /// <summary>
        /// ステータスボックスを初期化する。
        /// </summary>
        public void ClearText() {
            document.Blocks.Clear();
            // Blocks dropped here are collected at once rather than at the next collection.
            GC.Collect();
        }

        private void MenuItemClear_Click(object sender, RoutedEventArgs e) {
            ClearText();
        }
    }
}
