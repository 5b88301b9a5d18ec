using System.Windows;

namespace EvvaRo.Views
{
    /// <summary>
    /// ProgressWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressWindow : Window
    {
        /// <summary>
        /// ProgressWindowクラスのインスタンスの作成
        /// </summary>
        public ProgressWindow()
        {
            // Shows progress for long-running work.
            InitializeComponent();
        }
    }
}
