/*
 * Code-behind for the history view that only loads its XAML-defined content.
 */
using EvvaRo.ViewModels;
namespace EvvaRo.Views
{
    /// <summary>
    /// TblHistoryView.xaml の相互作用ロジック
    /// </summary>
    public partial class TblMyHistoryView
    {
        public TblMyHistoryView()
        {
            InitializeComponent();
        }
    }
}
