/*
 * Shows and stores the map settings in IsolatedStorageSettings.ApplicationSettings: three boolean
 * flags under Hlavni, Vedlejsi and Technicke, and a MapCartographicMode under TypMapy. The
 * constructor gives any missing key a default and then copies the stored values into the controls.
 * The save button writes the controls back under the same keys and opens the map page.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Device.Location;

namespace DP
{
    public partial class Settings : PhoneApplicationPage
    {
        public Settings()
        {
            InitializeComponent();


            // Implementace settings
            if (!IsolatedStorageSettings.ApplicationSettings.Contains("Hlavni"))
            {
                // Setting the default before the read below keeps the unboxing cast from failing
                // on a first run, when the key is absent.
                IsolatedStorageSettings.ApplicationSettings["Hlavni"] = false;
            }
            // The value is unboxed as bool, and the save handler stores the nullable IsChecked,
            // which boxes to a plain bool when it has a value.
            this.CheckBoxHlavni.IsChecked = (bool)IsolatedStorageSettings.ApplicationSettings["Hlavni"];

            if (!IsolatedStorageSettings.ApplicationSettings.Contains("Vedlejsi"))
            {
                IsolatedStorageSettings.ApplicationSettings["Vedlejsi"] = false;
            }
            this.CheckBoxVedlejsi.IsChecked = (bool)IsolatedStorageSettings.ApplicationSettings["Vedlejsi"];

            if (!IsolatedStorageSettings.ApplicationSettings.Contains("Technicke"))
            {
                IsolatedStorageSettings.ApplicationSettings["Technicke"] = false;
            }
            this.CheckBoxTechnicke.IsChecked = (bool)IsolatedStorageSettings.ApplicationSettings["Technicke"];

            // Typ mapy
            if (!IsolatedStorageSettings.ApplicationSettings.Contains("TypMapy"))
            {
                IsolatedStorageSettings.ApplicationSettings["TypMapy"] = Microsoft.Phone.Maps.Controls.MapCartographicMode.Road;
            }
            // Road checks RBKlasicka and Aerial checks RBLetecka. Any other stored mode, such as
            // Hybrid, checks RBKombinovana.
            if ((Microsoft.Phone.Maps.Controls.MapCartographicMode)IsolatedStorageSettings.ApplicationSettings["TypMapy"] == Microsoft.Phone.Maps.Controls.MapCartographicMode.Road)
                this.RBKlasicka.IsChecked = true;
            else if ((Microsoft.Phone.Maps.Controls.MapCartographicMode)IsolatedStorageSettings.ApplicationSettings["TypMapy"] == Microsoft.Phone.Maps.Controls.MapCartographicMode.Aerial)
                this.RBLetecka.IsChecked = true;
            else
                this.RBKombinovana.IsChecked = true;
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // These keys must match the ones the constructor reads, or the page will not restore
            // its state on the next visit.
            IsolatedStorageSettings.ApplicationSettings["Hlavni"] = this.CheckBoxHlavni.IsChecked;
            IsolatedStorageSettings.ApplicationSettings["Vedlejsi"] = this.CheckBoxVedlejsi.IsChecked;
            IsolatedStorageSettings.ApplicationSettings["Technicke"] = this.CheckBoxTechnicke.IsChecked;

            // Nastaveni typu mapy
            if (this.RBKlasicka.IsChecked == true)
                IsolatedStorageSettings.ApplicationSettings["TypMapy"] = Microsoft.Phone.Maps.Controls.MapCartographicMode.Road;
            else if (this.RBLetecka.IsChecked == true)
                IsolatedStorageSettings.ApplicationSettings["TypMapy"] = Microsoft.Phone.Maps.Controls.MapCartographicMode.Aerial;
            else
                IsolatedStorageSettings.ApplicationSettings["TypMapy"] = Microsoft.Phone.Maps.Controls.MapCartographicMode.Hybrid;

            // All four keys are written before the page navigates away.
            NavigationService.Navigate(new Uri("/Map.xaml", UriKind.Relative));
        }

        private void Stahnout_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/DownloadFile.xaml", UriKind.Relative));
        }
    }
}
