// Stand-in for GART (the Geo Augmented Reality Toolkit for Windows Phone), which can't be had here: the
// AR display with its items and the views inside it. Nothing is drawn; the world view realises its item
// template over the display's items, and the phone stand-in prints what each view holds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Device.Location;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using GART.BaseControls;
using GART.Data;

namespace GART.Data
{
    public class ARItem : INotifyPropertyChanged
    {
        private GeoCoordinate geoLocation;
        private object content;

        public GeoCoordinate GeoLocation
        {
            get => geoLocation;
            set { geoLocation = value; NotifyPropertyChanged(() => GeoLocation); }
        }

        public object Content
        {
            get => content;
            set { content = value; NotifyPropertyChanged(() => Content); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged<T>(Expression<Func<T>> property) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
    }
}

namespace GART.BaseControls
{
    public enum ControlOrientation { Default, Clockwise90Degrees, Clockwise270Degrees }
}

namespace GART
{
    public static class UIHelper
    {
        public static void ToggleVisibility(UIElement element) =>
            element.Visibility = element.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
    }
}

namespace GART.Controls
{
    /// <summary>Holds the AR items and the views that show them; its services are the camera preview and the sensors.</summary>
    public class ARDisplay : Grid
    {
        public ObservableCollection<ARItem> ARItems { get; } = new ObservableCollection<ARItem>();
        public ControlOrientation Orientation { get; set; }
        internal bool ServicesStarted { get; private set; }

        public void StartServices() => ServicesStarted = true;
        public void StopServices() => ServicesStarted = false;
    }

    public class VideoPreview : FrameworkElement { }

    public class OverheadMap : FrameworkElement
    {
        public Microsoft.Phone.Maps.Controls.Map Map { get; } = new Microsoft.Phone.Maps.Controls.Map();
    }

    public class HeadingIndicator : FrameworkElement { }

    public class WorldView : FrameworkElement
    {
        private readonly Dictionary<ARItem, UIElement> realized = new Dictionary<ARItem, UIElement>();

        public DataTemplate ItemTemplate { get; set; }

        // One copy of the template for each item of the display, made when first shown.
        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                foreach (var item in ((ARDisplay)Parent).ARItems)
                {
                    if (!realized.TryGetValue(item, out var element))
                    {
                        realized[item] = element = ItemTemplate.Realize(item);
                        element.Parent = this;
                    }
                    yield return element;
                }
            }
        }
    }
}
