using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Threading;
using NdefLibrary.Ndef;
using Windows.Networking.Proximity;
using System.Runtime.InteropServices.WindowsRuntime;
using ZXing;

namespace DP
{
    public partial class ScanQR : PhoneApplicationPage
    {

        private Microsoft.Devices.PhotoCamera phoneCamera;
        private IBarcodeReader barcodeReader;
        private DispatcherTimer scanTimer;
        private WriteableBitmap previewBuffer;
        public ScanQR()
        {
            //Vytvoření ovládacího prvku - optická čtečka QR 
            InitializeComponent();
        }

        // Startovací metoda - zapne optickou čtečku QR
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            phoneCamera = new Microsoft.Devices.PhotoCamera();
            phoneCamera.Initialized += CamInitialized;

            phoneCamera.AutoFocusCompleted += PhoneCamera_AutoFocusCompleted;

            Microsoft.Devices.CameraButtons.ShutterKeyHalfPressed += CameraButtons_ShutterKeyHalfPressed;

            viewfinderBrush.SetSource(phoneCamera);
            //časovač pro opakované skenování náhledu
            scanTimer = new DispatcherTimer();
            // The preview is decoded four times a second. The timer starts only after the camera
            // has initialised successfully.
            scanTimer.Interval = TimeSpan.FromMilliseconds(250);
            scanTimer.Tick += (o, arg) => ScanForBarcode();

            base.OnNavigatedTo(e);
        }

        private void PhoneCamera_AutoFocusCompleted(object sender, Microsoft.Devices.CameraOperationCompletedEventArgs e)
        {
            //Po dokončení zaostření se skryje zaměřovač
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                focusBrackets.Visibility = Visibility.Collapsed;
            });
        }
        private void CameraButtons_ShutterKeyHalfPressed(object sender, EventArgs e)
        {
            //zaostření je-li stisknut částečně tlčákto snap kamery
            phoneCamera.Focus();
        }

        // Metoda spravuje zastavení zapnuté optické čtečky, je-li spuštěna.
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // The timer stops before the camera is disposed so no tick reads the preview from a
            // disposed camera.
            scanTimer.Stop();
            if (phoneCamera != null)
            {
                phoneCamera.Dispose();
                phoneCamera.Initialized -= CamInitialized;
                // The shutter event is static, so it must be unsubscribed or it would keep this
                // page reachable and call Focus on a disposed camera.
                Microsoft.Devices.CameraButtons.ShutterKeyHalfPressed -= CameraButtons_ShutterKeyHalfPressed;
            }
        }

        /// <summary>
        /// Initialized can come from a non-UI thread, so the buffer and reader are created through
        /// the Dispatcher.
        /// </summary>
        private void CamInitialized(object sender, Microsoft.Devices.CameraOperationCompletedEventArgs e)
        {
            //test úspěšné incializace kamery

            if (e.Succeeded)
            {
                Dispatcher.BeginInvoke(() =>
                {
                     // ovládací nastavení kamery, nastaví se nejprve vnitřní inicializační parametry 
                    phoneCamera.FlashMode = Microsoft.Devices.FlashMode.Off;
                    //velikost bufferu odpovídá velikosti náhledu
                    previewBuffer = new WriteableBitmap((int)phoneCamera.PreviewResolution.Width, (int)phoneCamera.PreviewResolution.Height);

                    // vytvoření čtečky kódů
                    barcodeReader = new BarcodeReader();
                    // TryHarder trades speed for a better chance of decoding, which matters given
                    // the 250 ms tick.
                    barcodeReader.Options.TryHarder = true;

                    // obsluha nalezeného QR kódu
                    barcodeReader.ResultFound += BcReaderResultFound;

                    scanTimer.Start();
                });
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show("Selhání inicializace kamery");
                });
            }
        }

        /// <summary>
        /// The same text is ignored on a repeat scan, so one code held in view navigates only once.
        /// </summary>
        private void BcReaderResultFound(ZXing.Result result)
        {
            //Test výsledku ve čtečce - vracení textu
            if (!result.Text.Equals(tbBarcodeData.Text))
            {
                //Po ostvření souřadnic mapy jako text, aplikace spustí vibraci
                Microsoft.Devices.VibrateController.Default.Start(TimeSpan.FromMilliseconds(100));
                tbBarcodeType.Text = result.BarcodeFormat.ToString();
                tbBarcodeData.Text = result.Text;
                //pošle souřadnice do A.R.P.
                NavigationService.Navigate(new Uri("/Map.xaml?geo=" + Uri.EscapeDataString(result.Text), UriKind.Relative));
            }
        }

        // Zpracování náhledu z kamery včetně
        // optického vyhodnocení QR kódu
        private void ScanForBarcode()
        {
            // Fills the buffer, whose size equals the preview resolution, with ARGB pixels.
            // Invalidate then makes the new pixels visible to the decoder.
            phoneCamera.GetPreviewBufferArgb32(previewBuffer.Pixels); 
            previewBuffer.Invalidate();
            barcodeReader.Decode(previewBuffer);
        }
        //navigace pro QR reader prvek
        private void BackButton_Click(object sender, EventArgs e)
        { this.NavigationService.Navigate(new Uri("/Map.xaml", UriKind.Relative)); }
        private void SettingsButton_Click(object sender, EventArgs e)
        { this.NavigationService.Navigate(new Uri("/Settings.xaml", UriKind.Relative)); }
    }
}
