/*
 * Window for theme editing that opens centered on the screen and maximized.
 */
using System.Windows;

namespace EvvaRo.Views
{
    /// <summary>
    /// EditThemeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class EditThemeWindow : Window
    {
        /// <summary>
        /// 指定した構成内容で新しいウィンドウを作成する
        /// </summary>
        public EditThemeWindow()
        {
            // These are set after InitializeComponent, so they override any values from the XAML.
            InitializeComponent();

            // 画面中央に表示
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            
            // ウインドウサイズ初期値：最大化
            WindowState = WindowState.Maximized;
        }
    }
}
