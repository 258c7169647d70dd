/*
 * Start of the ground station: reads the log4net settings of the program's .config file, which
 * LogHelper's loggers write through, and then opens MainWindow (StartupUri in App.xaml).
 */
using System.Windows;

namespace GCS
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            log4net.Config.XmlConfigurator.Configure();
            base.OnStartup(e);
        }
    }
}
