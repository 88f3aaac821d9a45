// Stand-in for Silverlight for Windows Phone 8's page navigation: the root frame with its back stack,
// the pages and their navigation service. A navigation runs on the dispatcher after the call that asked
// for it; while one is pending, a later request is dropped, as the phone does not overlap navigations.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public abstract class UriMapperBase
    {
        public abstract Uri MapUri(Uri uri);
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(NavigationMode mode) { NavigationMode = mode; }
        public NavigationMode NavigationMode { get; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs { }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class JournalEntry
    {
        internal JournalEntry(Uri source, Microsoft.Phone.Controls.PhoneApplicationPage page) { Source = source; Page = page; }
        public Uri Source { get; }
        internal Microsoft.Phone.Controls.PhoneApplicationPage Page { get; }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString) { QueryString = queryString; }
        public IDictionary<string, string> QueryString { get; }
    }

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }
        public bool CanGoBack => frame.CanGoBack;
        public bool Navigate(Uri source) => frame.Navigate(source);
    }
}

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation) { Orientation = orientation; }
        public PageOrientation Orientation { get; }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<JournalEntry> backStack = new Stack<JournalEntry>();
        private bool pending;

        public UriMapperBase UriMapper { get; set; }
        public Uri CurrentSource { get; private set; }
        public bool CanGoBack => backStack.Count > 0;
        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool Navigate(Uri source) => Request(() => Show(source, NavigationMode.New));

        public void GoBack()
        {
            // With no back entry this does nothing, while the phone's frame throws
            // InvalidOperationException.
            if (CanGoBack) Request(() => Show(null, NavigationMode.Back));
        }

        public JournalEntry RemoveBackEntry() => backStack.Count > 0 ? backStack.Pop() : null;

        private bool Request(Action navigation)
        {
            if (pending) return false;
            pending = true;
            Dispatcher.BeginInvoke(() => { pending = false; navigation(); });
            return true;
        }

        private void Show(Uri source, NavigationMode mode)
        {
            var entry = mode == NavigationMode.Back ? backStack.Peek() : null;
            var uri = entry?.Source ?? UriMapper?.MapUri(source) ?? source;
            var old = Content as PhoneApplicationPage;
            // Cancel on these arguments is never read, so a page cannot stop the navigation here
            // as it can on the phone.
            old?.OnNavigatingFrom(new NavigatingCancelEventArgs());
            var page = entry?.Page ?? CreatePage(uri);
            if (page == null) return;
            if (entry != null) backStack.Pop();
            old?.OnNavigatedFrom(new NavigationEventArgs(mode));
            if (old != null && mode == NavigationMode.New) backStack.Push(new JournalEntry(CurrentSource, old));
            Content = page;
            CurrentSource = uri;
            page.NavigationService = new NavigationService(this);
            if (entry == null) page.NavigationContext = new NavigationContext(Query(uri));
            var args = new NavigationEventArgs(mode);
            page.OnNavigatedTo(args);
            Navigated?.Invoke(this, args);
            page.RaiseLoaded();
        }

        // The page is the class that the markup at the URI's path names.
        private PhoneApplicationPage CreatePage(Uri uri)
        {
            var app = Application.Current.GetType().Assembly;
            var markup = XamlLoader.ReadMarkup(app, uri.OriginalString.Split('?')[0]);
            if (markup != null)
                return (PhoneApplicationPage)Activator.CreateInstance(app.GetType(XamlLoader.ClassOf(markup)));
            var args = new NavigationFailedEventArgs(new InvalidOperationException("No page at " + uri));
            NavigationFailed?.Invoke(this, args);
            if (!args.Handled) throw args.Exception;
            return null;
        }

        private static Dictionary<string, string> Query(Uri uri)
        {
            var parts = uri.OriginalString.Split('?', 2);
            return parts.Length < 2 ? new Dictionary<string, string>() : parts[1].Split('&')
                .Select(pair => pair.Split('=', 2))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : "");
        }
    }

    public class PhoneApplicationPage : Page
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public IApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
        protected internal virtual void OnBackKeyPress(CancelEventArgs e) { }
        protected internal virtual void OnOrientationChanged(OrientationChangedEventArgs e) { }
    }
}
