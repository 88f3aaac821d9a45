using GART;
using GART.BaseControls;
using GART.Data;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using System.IO.IsolatedStorage;
using System.Windows.Navigation;
using System.Windows.Controls.Primitives;
using Windows.Networking.Proximity;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Globalization;

namespace DP
{
    public partial class Map : PhoneApplicationPage
    {
        System.Device.Location.GeoCoordinateWatcher watcher;
        MapOverlay myLocationOverlay;
        GeoCoordinate loc;

        /// <summary>
        /// Reads the three set flags and adds each enabled set in turn, so the order of ARItems is
        /// set 1, then 2, then 3. A flag that is absent is created as false and nothing is loaded
        /// for it on this pass.
        /// </summary>
        private void loadPoints()
        {
            //Kontrola nastavení, která určí, které sady bodů načíst
            if (!IsolatedStorageSettings.ApplicationSettings.Contains("Hlavni"))
            {
                IsolatedStorageSettings.ApplicationSettings["Hlavni"] = false;
            }
            else
            { if ((bool)IsolatedStorageSettings.ApplicationSettings["Hlavni"])
                {
                    AddPoints(1);
                }
            }
            if (!IsolatedStorageSettings.ApplicationSettings.Contains("Vedlejsi"))
            {
                IsolatedStorageSettings.ApplicationSettings["Vedlejsi"] = false;
            }
            else
            { if ((bool)IsolatedStorageSettings.ApplicationSettings["Vedlejsi"])
                {
                    AddPoints(2);
                }
            }
            if (!IsolatedStorageSettings.ApplicationSettings.Contains("Technicke"))
            {
                IsolatedStorageSettings.ApplicationSettings["Technicke"] = false;
            }
            else
            { if ((bool)IsolatedStorageSettings.ApplicationSettings["Technicke"])
                {
                    AddPoints(3);
                }
            }

        }
        private void AddPoints( int id)
        {
            // A null result means the set file is not available locally, which is what triggers
            // the download prompt below.
            List<ARItemDesc> body = Gpx.LoadGpx(id);
            //kontrola nevrátil-li metoda hodnotu nicotu
            // následuje zobrazení dotazu zda chtějí body stáhnout
            if (body == null)
            {
                // Each missing set shows its own prompt, so with two sets enabled and both
                // missing, two dialogs can be raised in one call.
                Message();
            }
            else
            {
                //pokud není vrácena nicota program vypíše body na A.R.P
                foreach(ARItemDesc item in body)
                { ardisplay.ARItems.Add(item);}
            }

        }
        /// <summary>
        /// Offers to download the missing points. "Ano" opens the download page, "Ne" opens
        /// settings, and dismissing without a button (Result None) returns to the main page.
        /// </summary>
        private void Message()
        {
            var messageBox = new Microsoft.Phone.Controls.CustomMessageBox()
            {
                Caption = "Stáhnout požadované body?",
                Message = "Chcete stáhnout požadované body? Volba 'Ne' přesměruje na nastavení aplikace.",
                LeftButtonContent = "Ano",
                RightButtonContent = "Ne"
            };

            messageBox.Dismissed += (s1, e1) =>
            {
                switch (e1.Result)
                {
                    case Microsoft.Phone.Controls.CustomMessageBoxResult.LeftButton:
                        NavigationService.Navigate(new Uri("/DownloadFile.xaml", UriKind.Relative));
                        break;
                    case Microsoft.Phone.Controls.CustomMessageBoxResult.RightButton:
                        NavigationService.Navigate(new Uri("/Settings.xaml", UriKind.Relative));
                        break;
                    case Microsoft.Phone.Controls.CustomMessageBoxResult.None:
                        NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                        break;
                    default:
                        break;
                }
            };

            messageBox.Show();
        }

        public Map()
        {
                InitializeComponent();
                // Default position used until the watcher reports a fix or a "geo" parameter
                // replaces it, so the map and the centre button always have a coordinate to work
                // with.
                loc = new GeoCoordinate(50.1166569, 14.4112836);
                // headingIndicator is visible by default, so this first toggle starts the page
                // with it hidden.
                UIHelper.ToggleVisibility(headingIndicator);
                ardisplay.ARItems.Clear();
            
            watcher = new System.Device.Location.GeoCoordinateWatcher();
            // The value is in metres, so PositionChanged fires only after the device moves at
            // least 10 m.
            watcher.MovementThreshold = 10;
            watcher.PositionChanged += watcher_PositionChanged;
            watcher.StatusChanged += watcher_StatusChanged;
                //zaběr uživatele
            watcher.Start();
             
        }
        private void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            // Watcher events may arrive off the UI thread, so the UI work is marshalled through
            // the Dispatcher.
            Dispatcher.BeginInvoke(() => ChangeStatusUI(e));
        }

        private void ChangeStatusUI(GeoPositionStatusChangedEventArgs e)
        {
 
        }

        private void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            Dispatcher.BeginInvoke(() => ChangeUI(e));
        }

        // Tato metoda uloží aktuální polohu uživatele a přemístí symbol označující pozici uživatele.
        private void ChangeUI(GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            // An unknown fix only shows a message; loc keeps its previous value.
            if (e.Position.Location.IsUnknown)
            {
                MessageBox.Show("Prosím vyčkejte zjištění Vašich souřadnic...");
            }
            else
            {
                loc = new GeoCoordinate(e.Position.Location.Latitude, e.Position.Location.Longitude);
                // myLocationOverlay is created only in overheadMap_Loaded; a position that arrives
                // before the map has loaded is kept in loc, where overheadMap_Loaded places the dot.
                if (myLocationOverlay != null)
                    myLocationOverlay.GeoCoordinate = loc;
            }
        }

        private void overheadMap_Loaded(object sender, RoutedEventArgs e)
        {
            //Zobrazení nastaveného typu mapy
            //Kontrola zda existuje nastavení pro typ mapy
            if (!IsolatedStorageSettings.ApplicationSettings.Contains("TypMapy"))
            {
                // Road is stored on first use, so the cast below always finds a
                // MapCartographicMode value.
                IsolatedStorageSettings.ApplicationSettings["TypMapy"] = MapCartographicMode.Road;
            }
            overheadMap.Map.CartographicMode = (MapCartographicMode)IsolatedStorageSettings.ApplicationSettings["TypMapy"];
            overheadMap.Map.Center = loc;

            overheadMap.Map.ZoomLevel = 17;

            // Vytvoření symbolu pozice uživatele
            Ellipse dot = new Ellipse();
            dot.Fill = new SolidColorBrush(Colors.Blue);
            dot.Height = 20;
            dot.Width = 20;
            myLocationOverlay = new MapOverlay();
            myLocationOverlay.Content = dot;
            // Anchors the dot by its centre, so the 20×20 ellipse sits centred on the coordinate
            // rather than hanging from its top-left corner.
            myLocationOverlay.PositionOrigin = new Point(0.5, 0.5);
            myLocationOverlay.GeoCoordinate = loc;
            MapLayer myLocationLayer = new MapLayer();
            myLocationLayer.Add(myLocationOverlay);
            // Loaded comes again each time the page is shown, so the old layer goes first.
            overheadMap.Map.Layers.Clear();
            overheadMap.Map.Layers.Add(myLocationLayer);
        }
        //Metoda statrující aplikaci - ta začne "poslouchat" co nám posílá QR nebo NFC
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // AR services and the watcher start each time the page is shown and are stopped again
            // in OnNavigatedFrom. The items are loaded anew each time, so the old ones go first.
            ardisplay.ARItems.Clear();
            ardisplay.StartServices();
            watcher.Start();
            base.OnNavigatedTo(e);

            //obsluha od dalších aplikací
            String paramValue;
            if (NavigationContext.QueryString.TryGetValue("geo", out paramValue))
            {
                // The message is shown, but parsing still runs below and then fails too, so the
                // user also sees "Chybný kód".
                if(paramValue=="NFC error")
                {
                    MessageBox.Show("Neznámý typ/formát NFC tagu");
                }
                // rozdělení dat na jednotlivé souřadnice
                try
                {
                    // Expects "lat,lon" with a '.' decimal point, for example "50.1166,14.4112"
                    // gives lat = 50.1166 and lon = 14.4112. With no comma, k is -1 and Substring
                    // throws, which lands in the catch block.
                    int k = paramValue.IndexOf(",");
                    Double lat = Double.Parse(paramValue.Substring(0,k),CultureInfo.InvariantCulture);
                    double lon = Double.Parse(paramValue.Substring(k+1),CultureInfo.InvariantCulture);
                    // Latitude is limited to ±85 rather than ±90. Any value outside the range is
                    // treated like a parse failure.
                    if(lat>85||lat<-85||lon>180||lon<-180)
                    {throw new System.Exception();}
                    loc = new GeoCoordinate(lat,lon);
                }
                catch (Exception )
                {
                    MessageBox.Show("Chybný kód");
                }
                
            }

            // A "poi" parameter shows only the single item passed in through application state;
            // otherwise the configured sets are loaded.
            if (NavigationContext.QueryString.TryGetValue("poi", out paramValue))
            {
                
                // The "Poi" entry must be in State whenever "poi" is in the query string, or the
                // indexer throws.
                ARItemDesc poi = (ARItemDesc)PhoneApplicationService.Current.State["Poi"];
                ardisplay.ARItems.Add(poi);
            }
            else
            {
                //nahraje body z nastaveného zdrojového souboru
                loadPoints();
            }
            

        }

        //tato metoda, akorát vypne watchera
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            ardisplay.StopServices();
            watcher.Stop();
            base.OnNavigatedFrom(e);
        }

        // Nastaví orientaci AR kamery do zobrazovaného vykreslení
        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);

            ControlOrientation currentOrientation = ControlOrientation.Default;

            switch (e.Orientation)
            {
                case PageOrientation.LandscapeLeft:
                    // Maps the page orientation to the rotation the AR display needs. Portrait
                    // orientations keep Default.
                    currentOrientation = ControlOrientation.Clockwise270Degrees;
                    break;
                case PageOrientation.LandscapeRight:
                    currentOrientation = ControlOrientation.Clockwise90Degrees;
                    break;
            }

            this.ardisplay.Orientation = currentOrientation;
        }
        /// <summary>
        /// Opens the detail panel for the tapped item. The sender's DataContext is the ARItemDesc
        /// bound in the item template.
        /// </summary>
        private void ARItem_MouseLeftButtonUp(object sender, EventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            ARItemDesc poi = (ARItemDesc)element.DataContext;
            Ikona.Source = poi.Image;
            TxtNadpis.Text = poi.Content.ToString();
            TxtPopis.Text = poi.Popis.ToString();
            grid.Visibility = Visibility.Visible;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        
        {
            
            //nastaví navigaci do "domovské" záložky = "MainPage.xaml"
            if (this.NavigationService.CanGoBack)
            {
                // Going to MainPage explicitly adds a new entry rather than popping the stack. The
                // event is cancelled, so the default back action does not run beside it.
                this.NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                e.Cancel = true;
            }
        }

        //Metoda skrývající orientační kříž a znak s čísly v prvním rohu
        private void HeadingButton_Click(object sender, EventArgs e)
        {
            UIHelper.ToggleVisibility(headingIndicator);
        }
        // Metoda ovlvání zapínání skrývání mapy
        private void MapButton_Click(object sender, EventArgs e)
        {
            UIHelper.ToggleVisibility(overheadMap);


            // Index 1 is MapButton in the XAML button order. ApplicationBar buttons cannot be
            // reached by their x:Name, so reordering the buttons breaks this.
            ApplicationBarIconButton mapButton = (ApplicationBarIconButton)ApplicationBar.Buttons[1];

            // Checked after the toggle, so the button offers the view that is not currently shown.
            if (overheadMap.Visibility != Visibility.Visible)
            {
                mapButton.Text = "Mapa";
                mapButton.IconUri = new Uri("/icon/gps.png", UriKind.Relative);
            }
            else
            {
                mapButton.Text = "Kamera";
                mapButton.IconUri = new Uri("/icon/camera.png", UriKind.Relative);
            }
        }
        // přejití na další záložku nastavení
        private void Nastaveni_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Settings.xaml", UriKind.Relative));
        }
        //skrytí detailu popisu bodu
        private void BtnZavrit_Click(object sender, RoutedEventArgs e)
        {
            grid.Visibility = Visibility.Collapsed;
        }

        //vycentrování mapy na systém souřadnyc objektu
        private void Center_Click(object sender, EventArgs e)
        {
            overheadMap.Map.Center = loc;
        }
        //odkaz na PhoneApplicationPage QR
        private void QR_Click(object sender, EventArgs e)
        { this.NavigationService.Navigate(new Uri("/ScanQR.xaml", UriKind.Relative)); }
        //odkaz na PhoneApplicationPage NFC
        private void NFC_Click(object sender, EventArgs e)
        { this.NavigationService.Navigate(new Uri("/ScanNFC.xaml", UriKind.Relative)); }
       
    }
}
