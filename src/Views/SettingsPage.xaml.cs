/*
 * Code-behind for a page that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace EvvaRo.Views
{
    /// <summary>
    /// SettingsPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingsPage : Page
    {
        public SettingsPage()
        {
            InitializeComponent();
        }
    }
}
