// Stand-in for Silverlight for Windows Phone 8: the element tree, the controls and shapes that the app's
// pages name, and their input events. Nothing is drawn: an element keeps what it shows, and the phone
// stand-in prints it; properties that only affect drawing are not modelled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public class DependencyObject
    {
        public Dispatcher Dispatcher => Deployment.Current.Dispatcher;
    }

    public enum Visibility { Visible, Collapsed }
    public enum FlowDirection { LeftToRight, RightToLeft }

    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object> { }

    public class UIElement : DependencyObject
    {
        internal UIElement Parent { get; set; }
        public Visibility Visibility { get; set; }
        public event EventHandler<GestureEventArgs> Tap;
        public event MouseButtonEventHandler MouseLeftButtonUp;

        internal virtual IEnumerable<UIElement> VisualChildren => Enumerable.Empty<UIElement>();

        /// <summary>A tap on this element, raised here and on each parent until one handles it.</summary>
        internal void RaiseTap()
        {
            for (var element = this; element != null; element = element.Parent)
                if (element.OnTap()) return;
        }

        internal virtual bool OnTap()
        {
            MouseLeftButtonUp?.Invoke(this, new MouseButtonEventArgs());
            Tap?.Invoke(this, new GestureEventArgs());
            return false;
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> NameScope { get; set; }
        public string Name { get; set; }
        public object DataContext { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public System.Windows.Markup.XmlLanguage Language { get; set; }
        public FlowDirection FlowDirection { get; set; }
        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            for (UIElement element = this; element != null; element = element.Parent)
                if (element is FrameworkElement { NameScope: not null } scope)
                    return scope.NameScope.TryGetValue(name, out var found) ? found : null;
            return null;
        }

        /// <summary>Raised for the element and each element below it each time its page is shown.</summary>
        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (var child in VisualChildren.OfType<FrameworkElement>().ToList())
                child.RaiseLoaded();
        }
    }

    public class DataTemplate
    {
        internal Func<object, FrameworkElement> Create { get; set; }

        /// <summary>A new copy of the template's elements bound to the item.</summary>
        internal FrameworkElement Realize(object item) => Create(item);
    }
}

namespace System.Windows.Markup
{
    public class XmlLanguage
    {
        private XmlLanguage() { }

        // A tag that names no language throws, as on the phone.
        public static XmlLanguage GetLanguage(string ietfLanguageTag)
        {
            System.Globalization.CultureInfo.GetCultureInfo(ietfLanguageTag);
            return new XmlLanguage();
        }
    }
}

namespace System.Windows.Input
{
    /// <summary>
    /// GestureEventArgs has no Handled here, so a Tap handler cannot stop the tap from going on to
    /// the parents; on the phone, setting Handled stops it.
    /// </summary>
    public class GestureEventArgs : RoutedEventArgs { }
    public class MouseButtonEventArgs : RoutedEventArgs { }
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Controls
{
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement owner;
        public UIElementCollection(UIElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            // An element that already has a parent is taken without complaint and only its Parent
            // is changed, while Silverlight throws InvalidOperationException for an element that
            // is already another element's child.
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; }
        internal override IEnumerable<UIElement> VisualChildren => Children;
    }

    public class Grid : Panel { }
    public class StackPanel : Panel { }
    public class Canvas : Panel { }
    public class RowDefinition { }
    public class ColumnDefinition { }

    public class Border : FrameworkElement
    {
        private UIElement child;
        /// <summary>
        /// Setting Child to null throws NullReferenceException here, as value.Parent is set;
        /// Silverlight's Border accepts null and is left empty.
        /// </summary>
        public UIElement Child { get => child; set { child = value; value.Parent = this; } }
        internal override IEnumerable<UIElement> VisualChildren => child == null ? base.VisualChildren : new[] { child };
    }

    public class Control : FrameworkElement { }

    public class ContentControl : Control
    {
        private object content;
        public object Content
        {
            get => content;
            set { content = value; if (value is UIElement element) element.Parent = this; }
        }
        internal override IEnumerable<UIElement> VisualChildren => content is UIElement element ? new[] { element } : base.VisualChildren;
    }

    public class UserControl : ContentControl { }
    public class Page : UserControl { }

    public class Button : System.Windows.Controls.Primitives.ButtonBase { }

    public class CheckBox : System.Windows.Controls.Primitives.ToggleButton
    {
        internal override void Toggle() => IsChecked = IsChecked != true;
    }

    public class RadioButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public string GroupName { get; set; }

        // Checking one radio button unchecks the others of its group on the same page.
        internal override void Toggle()
        {
            UIElement root = this;
            while (root.Parent != null) root = root.Parent;
            // Buttons are matched by GroupName across the whole tree, so all buttons with no
            // GroupName form one group; in Silverlight, buttons with no GroupName are grouped by
            // their parent.
            foreach (var other in Descendants(root).OfType<RadioButton>())
                if (other != this && other.GroupName == GroupName) other.IsChecked = false;
            IsChecked = true;
        }

        private static IEnumerable<UIElement> Descendants(UIElement element) =>
            element.VisualChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; }
        public bool IsReadOnly { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ProgressBar : Control
    {
        public double Value { get; set; }
        public double Maximum { get; set; } = 100;
    }

    public class ItemsControl : Control
    {
        public IList Items { get; } = new ObservableCollection<object>();
        internal override IEnumerable<UIElement> VisualChildren => Items.OfType<UIElement>();
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal override bool OnTap()
        {
            base.OnTap();
            Toggle();
            Click?.Invoke(this, new RoutedEventArgs());
            return true;
        }

        internal virtual void Toggle() { }
    }

    public class ToggleButton : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;
    }
}

namespace System.Windows.Media
{
    public class Brush { }

    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public static class Colors
    {
        public static Color Blue => Color.FromArgb(255, 0, 0, 255);
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class VideoBrush : Brush
    {
        // The brush shows the camera's preview; setting it as the source starts the camera.
        public void SetSource(Microsoft.Devices.PhotoCamera camera) => camera.Start();
    }

    public class CompositeTransform { }

    public class ImageSource { }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
    }

    public class BitmapImage : BitmapSource
    {
        /// <summary>
        /// PixelWidth and PixelHeight stay 0 here; Silverlight's BitmapImage sets them once the
        /// image is loaded.
        /// </summary>
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
        /// <summary>
        /// ToString gives the source URI here; Silverlight's BitmapImage gives its type name.
        /// </summary>
        public override string ToString() => UriSource.OriginalString;
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
        }

        /// <summary>Premultiplied ARGB, row by row.</summary>
        public int[] Pixels { get; }

        /// <summary>
        /// Invalidate does nothing here; on the phone it redraws the bitmap from Pixels.
        /// </summary>
        public void Invalidate() { }
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public class Ellipse : Shape { }
}
