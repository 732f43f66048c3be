/*
 * Creates the WPF application on an STA thread and sets MainWindow.xaml as the start-up window
 * before Run shows it.
 */
using System;
using System.Windows;

namespace Renvador.ArmDevTool.Scons {
    public sealed class App : Application {
        public void ConfigureStartup() {
            StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
        }

        [STAThread]
        public static void Main() {
            App app = new App();
            app.ConfigureStartup();
            app.Run();
        }
    }
}
