using System.Windows;
namespace DBBuilder.Views
{
    /// <summary>
    /// Interaction logic for SummaryWindow.xaml
    /// </summary>
    public partial class SummaryWindow : Window
    {
        /// <summary>
        /// Sets no DataContext, so whoever opens the window must assign a view model.
        /// </summary>
        public SummaryWindow()
        {
            InitializeComponent();
        }
    }
}
