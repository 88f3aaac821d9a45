using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using Windows.Networking.Proximity;
using System.Runtime.InteropServices.WindowsRuntime;
using NdefLibrary.Ndef;

namespace DP
{
    public partial class ScanNFC : PhoneApplicationPage
    {
        private ProximityDevice device;
        private long subscription;

        //Vytvoření ovládacího prvku - čtečka NFC 
        public ScanNFC()
        {
            InitializeComponent();
            this.Loaded += ScanNFC_Loaded;
        }

        // Spuštění čtečky NFC, při startu obrazovky aplikace
        private void ScanNFC_Loaded(object sender, RoutedEventArgs e)
        {
            if (device == null)
            {
                device = Windows.Networking.Proximity.ProximityDevice.GetDefault();
                if (device != null)
                {
                    // The subscription is made each time the page is shown and ended in
                    // OnNavigatedFrom; the device stays null on phones without NFC, and then
                    // nothing is subscribed.
                    subscription = device.SubscribeForMessage("NDEF", NDEFHandler);
                }
            }
        }

        // Tato metoda obsluhuje příchozí zprávy.
        // Test, zda NDEF záznam obsahuje zprávu typu URI. Pokud ano, předá ji do A.R.P.

        private void NDEFHandler(ProximityDevice sender, ProximityMessage message)
        {
            //pole přijatých bytů z datagramu
            var raw = message.Data.ToArray();
            //NDEF záznam obsahující URI
            var ndef = NdefLibrary.Ndef.NdefMessage.FromByteArray(raw);
            //string pro zpracování úspěšně ověřeného NFC tagu
            String geo="";
            // pokud v datagramu nalezne NDEF záznam do zpracuje, pokud je v záznamu URI, zpracuje dál
            foreach (NdefRecord rec in ndef)
            {
                //Nalezení NDEF uri záznamú
                var t = rec.CheckSpecializedType(false);
                //Adrese odpovídají protokolu URI - NDEF now elze uri rozeznat od jiného textu
                if (t == typeof(NdefUriRecord))
                {
                    // Each URI record is read as an NdefUriRecord and its Uri is appended with no
                    // separator, so a tag holding several records yields the URIs joined end to end.
                    NdefUriRecord urirec = new NdefUriRecord(rec);
                    //uložení adresy
                    geo = geo + urirec.Uri;
                }
                else { 
                // A record that is not a URI appends the literal "NFC error". Map recognises that
                // marker only when it is the entire value.
                geo=geo+ "NFC error"; }
            }
            //předání souřadnic do A.R.P.
             Dispatcher.BeginInvoke(() => NavigationService.Navigate(new Uri("/Map.xaml?geo=" + Uri.EscapeDataString(geo), UriKind.Relative)));
        }
        // Ukončení čtečky NFC při opuštění obrazovky
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (device != null)
            {
                device.StopSubscribingForMessage(subscription);
                device = null;
            }
            base.OnNavigatedFrom(e);
        }
        private void BackButton_Click(object sender, EventArgs e)
        { this.NavigationService.Navigate(new Uri("/Map.xaml", UriKind.Relative)); }
        private void SettingsButton_Click(object sender, EventArgs e)
        { this.NavigationService.Navigate(new Uri("/Settings.xaml", UriKind.Relative)); }
       
    }
}
