using System.Windows;

namespace EvvaRo.Views
{
    /// <summary>
    /// ProgressWindowSlices.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressWindowSlices : Window
    {
        /// <summary>
        /// ProgressWindowSlicesクラスのインスタンスの作成
        /// </summary>
        public ProgressWindowSlices()
        {
            // Shows progress while slices are generated.
            InitializeComponent();
        }
    }
}
