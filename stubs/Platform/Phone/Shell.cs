// Stand-in for the Windows Phone 8 SDK (Microsoft.Phone): the app bar, the application service with
// its lifetime events and state, the app's settings store, and the Pivot and LongListSelector controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBar
    {
        IList Buttons { get; }
        IList MenuItems { get; }
        bool IsVisible { get; set; }
        double Opacity { get; set; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
        public bool IsVisible { get; set; } = true;
        public double Opacity { get; set; } = 1;
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public event EventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());
        internal void RaiseClosing() => Closing?.Invoke(this, new ClosingEventArgs());
    }
}

namespace Microsoft.Phone.Controls
{
    public class Pivot : ItemsControl { }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    /// <summary>A list of groups: each group's header, then its items, each from its template.</summary>
    public class LongListSelector : Control
    {
        private IList itemsSource;
        private readonly List<UIElement> realized = new List<UIElement>();

        public bool IsGroupingEnabled { get; set; }
        public bool HideEmptyGroups { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }
        public DataTemplate ItemTemplate { get; set; }

        public IList ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                realized.Clear();
                // The real control virtualises its items and follows a collection that raises
                // change notifications. Here every element is made once, when the source is set.
                // Later changes to the collection are not seen, nor are IsGroupingEnabled,
                // HideEmptyGroups or templates set after ItemsSource, until ItemsSource is set
                // again.
                foreach (var entry in value)
                {
                    var items = IsGroupingEnabled ? ((IEnumerable)entry).Cast<object>().ToList() : new List<object> { entry };
                    if (IsGroupingEnabled && HideEmptyGroups && items.Count == 0) continue;
                    if (IsGroupingEnabled) realized.Add(GroupHeaderTemplate.Realize(entry));
                    realized.AddRange(items.Select(ItemTemplate.Realize));
                }
                realized.ForEach(element => element.Parent = this);
            }
        }

        internal override IEnumerable<UIElement> VisualChildren => realized;
    }
}

namespace Microsoft.Phone
{
    /// <summary>The phone's devices, new for each run of the app.</summary>
    internal static class PhoneDevices
    {
        internal static void Reset()
        {
            IsolatedStorageSettings.Reset();
            Microsoft.Phone.Controls.CustomMessageBox.Open.Clear();
            System.Device.Location.GeoCoordinateWatcher.Started.Clear();
            Windows.Networking.Proximity.ProximityDevice.Reset();
            Microsoft.Devices.PhotoCamera.Reset();
        }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The app's settings, kept as a file in its isolated storage by Save and read back when the app starts.</summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings => applicationSettings ??= Load();

        public object this[string key]
        {
            get => values[key];
            set => values[key] = value;
        }

        public bool Contains(string key) => values.ContainsKey(key);

        // One line a value: key, type, value.
        public void Save()
        {
            using var store = IsolatedStorageFile.GetUserStoreForApplication();
            using var writer = new StreamWriter(store.OpenFile(FileName, FileMode.Create));
            foreach (var pair in values)
            {
                // The real settings store serialises values with DataContractSerializer. Here each
                // value is written as invariant text, and Load reads it back with Enum.Parse or
                // Convert.ChangeType, so only enums and values that those conversions can turn
                // back from text, such as numbers, strings and booleans, survive a restart.
                var type = pair.Value.GetType();
                writer.WriteLine(string.Join("\t", pair.Key, type.FullName + ", " + type.Assembly.GetName().Name,
                    System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
            }
        }

        internal static void Reset() => applicationSettings = null;

        private static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using var store = IsolatedStorageFile.GetUserStoreForApplication();
            if (!store.FileExists(FileName)) return settings;
            using var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open));
            for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                var parts = line.Split('\t');
                var type = Type.GetType(parts[1], true);
                settings.values[parts[0]] = type.IsEnum ? Enum.Parse(type, parts[2])
                    : System.Convert.ChangeType(parts[2], type, CultureInfo.InvariantCulture);
            }
            return settings;
        }
    }
}
