using System.Windows;
using System.Windows.Controls;

namespace EvvaRo.Views
{
    /// <summary>
    /// PlaylistsPage.xaml の相互作用ロジック
    /// </summary>
    public partial class PlaylistsPage : Page
    {
        /// <summary>
        /// PlaylistsPageクラスのインスタンスを作成する
        /// </summary>
        public PlaylistsPage()
        {
            // The page is created once in App and reused across navigations.
            InitializeComponent();
        }

        /// <summary>
        /// Pageのローディングイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
