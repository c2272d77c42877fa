/*
 * Shows every exception that reaches the WPF dispatcher unhandled, walking from the outer
 * exception down through each inner one. OnStartup is overridden with an empty body.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace QSFP_DD
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Exception aggEx = e.Exception;
            // Each pass shows two dialogs: the full text of the level's base exception, then that
            // level's own message. It then steps to InnerException, so a chain of three exceptions
            // gives six dialogs.
            while (aggEx != null)
            {
                MessageBox.Show(aggEx.GetBaseException().ToString());
                MessageBox.Show("An unexpected error has occured, please report to admin: " + aggEx.Message, "Exception message", MessageBoxButton.OK, MessageBoxImage.Error);
                aggEx = aggEx.InnerException;
            }

        }
    }

}
