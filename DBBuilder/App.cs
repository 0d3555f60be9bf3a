using System.Windows;

namespace DBBuilder
{
    public partial class App : Application
    {
    }
}
