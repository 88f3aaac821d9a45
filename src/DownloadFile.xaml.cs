using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.IO;
using System.IO.IsolatedStorage;
using System.ComponentModel;


namespace DP
{
    public partial class DownloadFile : PhoneApplicationPage
    {
        private string vypis = "Staženy soubory: \n";
        private const String Hlavni = "hlavni.gpx";
        private const String Vedlejsi = "vedlejsi.gpx";
        private const String Technicke = "technicke.gpx";
        private int pocet;
        private int akt;
        private int chyby;

        public DownloadFile()
        {
            InitializeComponent();
        }
        /// <summary>
        /// metoda vyvolana stiskem na tlačítko stáhnout
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="es"></param>
        private void Stahnout_Click(object sender, RoutedEventArgs es)
        {
            // The counters and the list start again on each press; the final message appears only
            // when akt reaches pocet.
            pocet = 0;
            akt = 0;
            chyby = 0;
            vypis = "Staženy soubory: \n";

            // Every selected file is counted before any download starts, so a fast completion
            // cannot reach pocet too early.
            if (CheckHlavni.IsChecked.Value)
                pocet++;

            if (CheckVedlejsi.IsChecked.Value)
                pocet++;

            if (CheckTechnicke.IsChecked.Value)
                pocet++;

            if (CheckHlavni.IsChecked.Value)
            {
                //stáhnutí
                Download(new Uri("http://gpx.example/zoo/hlavni.gpx"), Hlavni);
            }
            if (CheckVedlejsi.IsChecked.Value)
            {
                Download(new Uri("http://gpx.example/zoo/vedlejsi.gpx"), Vedlejsi);
            }
            if (CheckTechnicke.IsChecked.Value)
            {
                Download(new Uri("http://gpx.example/zoo/technicke.gpx"), Technicke);
            }
        }
        /// <summary>
        /// metoda stahujici jeden soubor z url a ukládající ho pod jménem name
        /// stahuje ho WebClient pomocí OpenReadAsync
        /// </summary>
        /// <param name="url">stahovaci URL</param>
        /// <param name="name">cesta souboru</param>
        private void Download(Uri url, string name)
        {
            WebClient wc = new WebClient();
            wc.DownloadProgressChanged += webClient_DownloadProgressChanged;
            wc.OpenReadCompleted += webClient_OpenReadCompleted;
            // The file name goes in as UserState, so the completion handler knows which file to
            // save under.
            wc.OpenReadAsync(url, name);
        }
        #region změny stahování
        /// <summary>
        /// eventa kdy se změní procento stahování
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Downloads run at the same time and share this one bar, so it shows whichever file
            // reported most recently.
            Progress.Value = e.BytesReceived;
            Progress.Maximum = e.TotalBytesToReceive;
            // TotalBytesToReceive can be -1 when the server sends no length.
            textVypis.Text = "Staženo: " + e.BytesReceived + "B / z: " + e.TotalBytesToReceive + "B";
        }
        /// <summary>
        /// eventa která se vývolá při stažení souboru
        /// naplní progress bar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            //info že jeden soubor se stáhnul
            akt++;

            //dostaví progressbar v případe že je stažen soubor který je menší nez byl uhlášen
            Progress.Value = Progress.Maximum;
            // A failed download raises akt too, so the summary below comes after the last file
            // whichever way it ended; "Staženo!" only when none failed.
            if (e.Error == null)
            {
                //uloží se stažený stream do souboru jako .gpx
                Gpx.SaveGpx(e.Result, (String)e.UserState);
                // The downloaded names are appended in completion order, not in the order they
                // were requested.
                vypis += (String)e.UserState + "\n";
            }
            //v případě chyby je zobrazena chyba
            else
            {
                chyby++;
                textVypis.Text = "Nastala chyba běham stahování.";
            }
            //po stažení všech vybraných souborů zobrazí výpis
            if (pocet == akt && chyby < pocet)
            {
                MessageBox.Show(vypis);
                if (chyby == 0)
                    textVypis.Text = "Staženo!";
            }
        }
        #endregion
        /// <summary>
        /// saves the stream to a file in our storrage
        /// </summary>
        /// <param name="mystr"></param>
        /// <param name="fileName"></param>
        private void save(Stream mystr, string fileName)
        {
            using (IsolatedStorageFile oFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Any old file is deleted first, so a failed copy leaves no file rather than a
                // stale one.
                if ((oFile.FileExists(fileName)))
                {
                    oFile.DeleteFile(fileName);
                }

                using (IsolatedStorageFileStream outFile = oFile.OpenFile(fileName, FileMode.Create))
                {
                    mystr.CopyTo(outFile);
                }
            }
        }
        //část při stisku hardwarove klávesy zpět
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // The back key opens the map page as a new navigation, and the default back navigation
            // is cancelled.
            if (NavigationService.CanGoBack)
            {
                this.NavigationService.Navigate(new Uri("/Map.xaml", UriKind.Relative));
                e.Cancel = true;
            }
        }
    }
}
