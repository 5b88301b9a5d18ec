/*
 * Modal prompt that prefills a text box with the given name and, on OK, stores the text and closes
 * with a true result.
 */
using System.Windows;

namespace EvvaRo.Views
{
    public partial class RenameDialog : Window
    {
        public string ResultText { get; private set; }

        public RenameDialog(string initialName = "")
        {
            InitializeComponent();
            InputBox.Text = initialName;

            this.Loaded += (s, e) =>
            {
                InputBox.Focus();
                InputBox.SelectAll();
            };
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // ResultText stays null unless OK is clicked.
            ResultText = InputBox.Text;
            this.DialogResult = true;
        }
    }
}
