/*
 * Window whose constructor only loads its XAML layout and holds no other logic.
 */
using System.Windows;

namespace EvvaRo.Views
{
    /// <summary>
    /// ProgressOutputMP3Window.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressOutputMP3Window : Window
    {
        /// <summary>
        /// ProgressOutputMP3Windowクラスのインスタンスを作成する
        /// </summary>
        public ProgressOutputMP3Window()
        {
            InitializeComponent();
        }
    }
}
