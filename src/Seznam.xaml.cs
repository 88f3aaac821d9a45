/*
 * Shows points in three grouped lists and lets the user open one of them on the map. Each time the
 * page is shown, Gpx.CreateGroups is called with 1, 2 and 3, the current UI culture and a selector
 * that reads each item's Content as a string. The results are bound to the three
 * LongListSelectors. If any result is null, a dialog offers to download the points or return to
 * the main page.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Controls;

namespace DP
{
    public partial class Seznam : PhoneApplicationPage
    {
        public Seznam()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // This runs on every navigation to the page, so the lists are rebuilt each time the
            // page is shown.
            InitializeData();
        }

        private void InitializeData()
        {
            List<Gpx> hlavni = Gpx.CreateGroups(1, System.Threading.Thread.CurrentThread.CurrentUICulture, (s) => (string)s.Content, true);
            List<Gpx> vedlejsi = Gpx.CreateGroups(2, System.Threading.Thread.CurrentThread.CurrentUICulture, (s) => (string)s.Content, true);
            List<Gpx> technicke = Gpx.CreateGroups(3, System.Threading.Thread.CurrentThread.CurrentUICulture, (s) => (string)s.Content, true);

            // One null result is enough to skip binding all three lists and show the prompt
            // instead.
            if (hlavni == null || vedlejsi == null || technicke == null)
            {
                Message();
            }
            else
            {
                longListSelectorState.ItemsSource = hlavni;
                longListSelectorState2.ItemsSource = vedlejsi;
                longListSelectorState3.ItemsSource = technicke;
            }
        }


        private void Message()
        {

            CustomMessageBox messageBox = new CustomMessageBox
            {
                Caption = "Stáhnout požadované body?",
                Message = "Chcete stáhnout požadované body? Volba 'Ne' přesměruje na hlavní stránku aplikace.",
                LeftButtonContent = "Ano",
                RightButtonContent = "Ne"

            };
            messageBox.Dismissed += (s1, e1) =>
            {
                switch (e1.Result)
                {
                    case CustomMessageBoxResult.LeftButton:
                        NavigationService.Navigate(new Uri("/DownloadFile.xaml", UriKind.Relative));
                        break;

                    case CustomMessageBoxResult.RightButton:

                        NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                        break;

                    // None is handled the same way as the Ne button and also leads to the main
                    // page.
                    case CustomMessageBoxResult.None:
                        NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                        break;

                    default:
                        break;
                }
            };

            messageBox.Show();
        }

        private void TextBlock_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;

            // The cast expects the tapped element's DataContext to be an ARItemDesc. It is passed
            // to Map.xaml through PhoneApplicationService state under Poi, with poi=ari in the
            // query.
            ARItemDesc s = (ARItemDesc)element.DataContext;
            PhoneApplicationService.Current.State["Poi"] = s;
            NavigationService.Navigate(new Uri("/Map.xaml?poi=ari", UriKind.Relative));
        }
    }
}
