/*
 * Code-behind for the theme view that only loads its XAML.
 */
using System.Windows.Controls;

namespace EvvaRo.Views
{
    public partial class TblThemeView : UserControl
    {
        public TblThemeView()
        {
            InitializeComponent();
        }
    }
}
