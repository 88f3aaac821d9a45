/*
 * Main menu page whose buttons each open another page: the map, the list, settings and info. The
 * scan button first asks the user, in a custom message box, whether to scan an NFC or a QR code.
 * The back key saves the application settings and ends the app instead of navigating back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

using System.IO.IsolatedStorage;
using System.ComponentModel;

namespace DP
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// při stisknutí otevřeme mapové okno
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMap_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Map.xaml", UriKind.Relative));
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CustomMessageBox messageBox = new CustomMessageBox()
            {
                Caption = "Jaký kód chcete skenovat?",
                Message = "Jaký kód chcete skenovat?",
                LeftButtonContent = "NFC",
                RightButtonContent = "QR"

            };
            // Navigation waits for this handler, which runs after the box closes; None, when
            // neither button was pressed, reopens MainPage as a new navigation.
            messageBox.Dismissed += (s1, e1) =>
            {
                switch (e1.Result)
                {
                    case CustomMessageBoxResult.LeftButton:
                         NavigationService.Navigate(new Uri("/ScanNFC.xaml", UriKind.Relative));
                         break;
                    case CustomMessageBoxResult.RightButton:          
                         NavigationService.Navigate(new Uri("/ScanQR.xaml", UriKind.Relative));
                        break;
                    case CustomMessageBoxResult.None:
                         NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                        break;
                    default:
                        break;
                }

            };

            // The Dismissed handler is attached above, before the box is shown, so the user's
            // choice always reaches it.
            messageBox.Show();            
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Settings.xaml", UriKind.Relative));
        }
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Settings are saved first because Terminate ends the app straight away; the back
            // press is never cancelled.
            IsolatedStorageSettings.ApplicationSettings.Save();
            Application.Current.Terminate();
        }

        private void BtnSeznam_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Seznam.xaml", UriKind.Relative));
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Info.xaml", UriKind.Relative));
        }
    }
}
