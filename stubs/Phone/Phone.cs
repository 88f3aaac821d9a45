// The phone stand-in: does what a Windows Phone 8 does for the app and no more. It boots the real App,
// navigates to the start page that the manifest names (or launches the app through a protocol the
// manifest declares), runs the UI thread's dispatcher, prints the screen after each command, and feeds
// the devices (back key, location, orientation, NFC, camera) from typed commands.
using System;
using System.ComponentModel;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using GART.Controls;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Windows.Networking.Proximity;

namespace Phone
{
    public class Phone
    {
        private readonly TextWriter output;

        public Phone(TextWriter output)
        {
            this.output = output;
            Deployment.Report = output.WriteLine;
        }

        public bool Ended => Application.Current?.Ended != null;
        private static PhoneApplicationFrame Frame => DP.App.RootFrame;
        private static PhoneApplicationPage Page => (PhoneApplicationPage)Frame.Content;

        public void Boot(string launchUri = null)
        {
            Deployment.Start();
            Deployment.Current.Dispatcher.Invoke(() =>
            {
                new DP.App();
                PhoneApplicationService.Current.RaiseLaunching();
                using var stream = typeof(DP.App).Assembly.GetManifestResourceStream("Properties/WMAppManifest.xml");
                var manifest = XDocument.Load(stream);
                var target = "/" + (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
                if (launchUri != null)
                {
                    var scheme = launchUri.Split(':')[0];
                    if (!manifest.Descendants("Protocol").Any(p => (string)p.Attribute("Name") == scheme))
                        throw new ArgumentException("The app declares no protocol " + scheme);
                    target = "/Protocol?encodedLaunchUri=" + Uri.EscapeDataString(launchUri);
                }
                Frame.Navigate(new Uri(target, UriKind.Relative));
            });
            Settle();
        }

        /// <summary>Runs one command and prints the screen; false once the phone stops.</summary>
        public bool Execute(string line)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            var argument = words.Length > 1 ? words[1].Trim() : "";
            var dispatcher = Deployment.Current.Dispatcher;
            switch (words[0])
            {
                case "quit": return false;
                case "tap": dispatcher.Invoke(() => Tap(argument)); break;
                case "back": dispatcher.Invoke(Back); break;
                case "wait": Wait(int.Parse(argument)); break;
                case "gps": dispatcher.Invoke(() => GeoCoordinateWatcher.Report(Fix(argument))); break;
                case "rotate": dispatcher.Invoke(() => Rotate(Enum.Parse<PageOrientation>(argument))); break;
                // Spaces are dropped before the hex is read, so "D1 01" and "D101" give the same
                // bytes. Receive joins each handler's worker thread, so unlike a tag touching a
                // real phone, the screen is printed only after every subscriber has finished.
                case "nfc": ProximityDevice.Receive("NDEF", Convert.FromHexString(argument.Replace(" ", ""))); break;
                case "camera": See(File.ReadAllBytes(argument)); break;
                case "shutter": dispatcher.Invoke(CameraButtons.HalfPress); break;
                default: output.WriteLine("Unknown command: " + words[0]); return true;
            }
            Settle();
            return !Ended;
        }

        private void Settle()
        {
            Deployment.Current.Dispatcher.RunPending();
            if (Ended) output.WriteLine("The app has ended (" + Application.Current.Ended + ").");
            else Print();
        }

        /// <summary>
        /// The UI thread's queue is drained about every 5 ms until the time is up or the app ends.
        /// Only during this command do timers and queued callbacks run as time passes.
        /// </summary>
        private void Wait(int milliseconds)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < until && !Ended)
            {
                Deployment.Current.Dispatcher.RunPending();
                Thread.Sleep(5);
            }
        }

        private void Tap(string what)
        {
            var box = CustomMessageBox.Open.LastOrDefault();
            if (box != null)
            {
                if ((box.LeftButtonContent as string) == what) box.Dismiss(CustomMessageBoxResult.LeftButton);
                else if ((box.RightButtonContent as string) == what) box.Dismiss(CustomMessageBoxResult.RightButton);
                else output.WriteLine("The message box has no button " + what);
                return;
            }
            // A real touch lands on whatever is drawn under the finger. Here the tap goes to the
            // first visible element, in tree order, whose Name or shown text equals the argument,
            // so when two elements match, the one earlier in the tree wins. An element under a
            // collapsed parent is never reached.
            var element = Visible(Page).FirstOrDefault(e => (e as FrameworkElement)?.Name == what || Shows(e) == what);
            if (element != null)
            {
                element.RaiseTap();
                return;
            }
            var names = Page.NameScope;
            // App bar buttons and menu items are matched by their Text or by a name in the page's
            // name scope. Unlike on a phone, a menu item is tapped here without the menu being
            // opened first.
            var item = BarItems().FirstOrDefault(i => i.Text == what || (names.TryGetValue(what, out var named) && named == i));
            if (item != null) item.RaiseClick();
            else output.WriteLine("Nothing to tap: " + what);
        }

        private void Back()
        {
            if (CustomMessageBox.Open.LastOrDefault() is CustomMessageBox box)
            {
                box.Dismiss(CustomMessageBoxResult.None);
                return;
            }
            var args = new CancelEventArgs();
            Page.OnBackKeyPress(args);
            if (args.Cancel || Ended) return;
            if (Frame.CanGoBack) Frame.GoBack();
            else
            {
                PhoneApplicationService.Current.RaiseClosing();
                Application.Current.Ended = "closed";
            }
        }

        private static GeoCoordinate Fix(string argument)
        {
            if (argument == "") return GeoCoordinate.Unknown;
            var parts = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return new GeoCoordinate(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        private void Rotate(PageOrientation orientation)
        {
            if (((int)Page.SupportedOrientations & (int)orientation & 3) == 0)
            {
                output.WriteLine("The page does not turn to " + orientation);
                return;
            }
            Page.Orientation = orientation;
            Page.OnOrientationChanged(new OrientationChangedEventArgs(orientation));
        }

        /// <summary>The camera sees a binary netpbm picture (P5 grey or P6 colour).</summary>
        private static void See(byte[] data)
        {
            int at = 0;
            string Token()
            {
                while (char.IsWhiteSpace((char)data[at]) || data[at] == '#')
                    if (data[at] == '#') while (data[at] != '\n') at++;
                    else at++;
                int start = at;
                while (!char.IsWhiteSpace((char)data[at])) at++;
                return System.Text.Encoding.ASCII.GetString(data, start, at - start);
            }
            var magic = Token();
            if (magic != "P5" && magic != "P6") throw new InvalidDataException("Not a binary netpbm picture: " + magic);
            int width = int.Parse(Token()), height = int.Parse(Token()), max = int.Parse(Token());
            at++;
            int Sample() => (max < 256 ? data[at++] : data[at++] << 8 | data[at++]) * 255 / max;
            var pixels = new int[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                int r = Sample(), g = magic == "P6" ? Sample() : r, b = magic == "P6" ? Sample() : r;
                pixels[i] = unchecked((int)0xFF000000) | r << 16 | g << 8 | b;
            }
            PhotoCamera.Scene = pixels;
            PhotoCamera.SceneWidth = width;
            PhotoCamera.SceneHeight = height;
        }

        private void Print()
        {
            output.WriteLine($"=== {Page.GetType().Name}  {Frame.CurrentSource}  ({Page.Orientation})");
            foreach (var text in Visible(Page).Select(Describe).Where(text => text != null))
                output.WriteLine("  " + text);
            if (Page.ApplicationBar is { IsVisible: true } bar)
            {
                output.WriteLine("  app bar: " + string.Join(" ", bar.Buttons.Cast<ApplicationBarMenuItem>().Select(b => "[" + b.Text + "]")));
                if (bar.MenuItems.Count > 0)
                    output.WriteLine("  menu: " + string.Join(" | ", bar.MenuItems.Cast<ApplicationBarMenuItem>().Select(m => m.Text)));
            }
            foreach (var box in CustomMessageBox.Open)
                output.WriteLine($"  message box \"{box.Caption}\": {box.Message}  [{box.LeftButtonContent}] [{box.RightButtonContent}]");
        }

        private static IEnumerable<ApplicationBarMenuItem> BarItems() =>
            Page.ApplicationBar == null ? Enumerable.Empty<ApplicationBarMenuItem>()
                : Page.ApplicationBar.Buttons.Cast<ApplicationBarMenuItem>().Concat(Page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>());

        private static IEnumerable<UIElement> Visible(UIElement element) =>
            element.VisualChildren.Where(child => child.Visibility == Visibility.Visible)
                .SelectMany(child => new[] { child }.Concat(Visible(child)));

        private static string Shows(UIElement element) => element switch
        {
            TextBlock text => text.Text,
            ContentControl control => control.Content as string,
            _ => null
        };

        private static string Describe(UIElement element)
        {
            var name = (element as FrameworkElement)?.Name;
            var label = name == null ? "" : name + ": ";
            return element switch
            {
                CheckBox box => $"{label}[{(box.IsChecked == true ? "x" : " ")}] {box.Content}",
                RadioButton radio => $"{label}({(radio.IsChecked == true ? "o" : " ")}) {radio.Content}",
                Button button => $"{label}<{button.Content}>",
                TextBlock text => string.IsNullOrEmpty(text.Text) ? null : label + text.Text,
                TextBox box => $"{label}\"{box.Text}\"",
                ProgressBar bar => $"{label}progress {bar.Value}/{bar.Maximum}",
                Image image => image.Source == null ? null : $"{label}image {image.Source}",
                PivotItem item => $"-- {item.Header} --",
                ARDisplay display => $"{label}AR display {display.Orientation}, services {(display.ServicesStarted ? "on" : "off")}, {display.ARItems.Count} items",
                VideoPreview => label + "camera preview",
                HeadingIndicator => label + "heading indicator",
                OverheadMap map => $"{label}map {map.Map.CartographicMode}, centre {map.Map.Center}, zoom {map.Map.ZoomLevel}, overlays: "
                    + string.Join("; ", map.Map.Layers.SelectMany(layer => layer).Select(o => $"{Shape(o.Content)} at {o.GeoCoordinate}")),
                _ => null
            };
        }

        private static string Shape(object content) =>
            content is Ellipse { Fill: SolidColorBrush brush } ellipse ? $"{ellipse.Width}x{ellipse.Height} dot {brush.Color}" : content?.GetType().Name;
    }
}
