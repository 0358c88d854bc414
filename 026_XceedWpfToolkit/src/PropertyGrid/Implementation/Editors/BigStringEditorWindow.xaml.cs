/*
 * Modal text-editing dialog: the constructor loads the starting text, OK and Cancel set
 * DialogResult, which also closes the window, and callers read SelectedText afterwards.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    /// <summary>
    /// Логика взаимодействия для BigStringEditorWindow.xaml
    /// </summary>
    public partial class BigStringEditorWindow : Window
    {
        public BigStringEditorWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Lets callers change the text size after construction, as the long-string editor does.
        /// </summary>
        public void SetTextFontSize(double size)
        {
            this.textBox.FontSize = size;
        }
        public BigStringEditorWindow(string text)
        {
            InitializeComponent();
            this.textBox.Text = text;
        }


        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Returns the current box text whichever button closed the dialog, so callers check the
        /// dialog result first.
        /// </summary>
        public string SelectedText => this.textBox?.Text;
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
