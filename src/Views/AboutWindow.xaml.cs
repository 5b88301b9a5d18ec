/*
 * Code-behind for the about dialog. A button closes it, and two hyperlink handlers open their
 * link's NavigateUri through the shell so that it shows in the default browser.
 */
using System.Windows;

namespace EvvaRo.Views
{
    /// <summary>
    /// AboutWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AboutWindow : Window
    {

        /// <summary>
        /// AboutWindow のインスタンスを作成
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Close_Clickイベント
        /// </summary>
        /// <param name="sender">イベントハンドラ(Buttonオブジェクト)</param>
        /// <param name="e">RoutedEventArgsオブジェクト</param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // ウィンドウを閉じる
            Close();
        }

        /// <summary>
        /// トレードマークの規定、彼らの所有権に帰属するすべてのWebサイトへのリンク
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Hyperlinkオブジェクトを取得
            if (sender is System.Windows.Documents.Hyperlink hyperlink && hyperlink.NavigateUri != null)
            {
                // リンクを既定のブラウザで開く
                string? url = hyperlink.NavigateUri.ToString();
                // UseShellExecute must be true for a URL to open through the shell's default
                // handler; with it false, Process.Start would try to run the URL as an executable.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
        }

        /// <summary>
        /// ブログのハイパーリンク
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HyperlinkBlog_Click(object sender, RoutedEventArgs e)
        {
            // Hyperlinkオブジェクトを取得
            if (sender is System.Windows.Documents.Hyperlink hyperlink && hyperlink.NavigateUri != null)
            {
                // リンクを既定のブラウザで開く
                string? url = hyperlink.NavigateUri.ToString();
                // Same steps as Hyperlink_Click; a sender that is not a Hyperlink, or a link
                // without NavigateUri, opens nothing.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
        }
    }
}
