/*
 * Main window code-behind: it creates its own view model and, when its button is clicked, asks
 * that view model to shut down before closing the window.
 */
using DBBuilder.ViewModels;
using System.Windows;

namespace DBBuilder.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
            this.DataContext = new MainWindowViewModel();
            // The range 0 to 100 matches the ProgressPercent values the tasks report.
            this.ProgressBar1.Minimum = 0;
            this.ProgressBar1.Maximum = 100;

        }

        #region Private Methodes

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                MainWindowViewModel vm = (MainWindowViewModel)this.DataContext;
                if (vm != null)
                {
                    // Runs before Close so the view model can shut down while the window still
                    // exists.
                    vm.CloseApp();
                }
            }
            this.Close();
        }

    #endregion

    }
}
