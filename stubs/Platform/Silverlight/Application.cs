// Stand-in for Silverlight for Windows Phone 8: the application object, the UI thread's dispatcher and
// its timers, and the message box. The phone stand-in (stubs/Phone) runs the dispatcher on its own thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            Current = this;
        }

        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public SilverlightHost Host { get; } = new SilverlightHost();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Why the app has ended, or null while it runs.</summary>
        internal string Ended { get; set; }

        public void Terminate()
        {
            Ended = "terminated";
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        // An exception that nothing handles ends the app, as on the phone.
        internal void Fail(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception);
            UnhandledException?.Invoke(this, args);
            if (!args.Handled)
                Ended = "crashed: " + exception.GetType().Name + ": " + exception.Message;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception) { ExceptionObject = exception; }
        public Exception ExceptionObject { get; }
        public bool Handled { get; set; }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class Deployment
    {
        public static Deployment Current { get; private set; } = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();

        /// <summary>What the phone says (a message box, a vibration); the phone stand-in prints it.</summary>
        internal static Action<string> Report = Console.WriteLine;

        /// <summary>A new run of the app: this thread becomes the UI thread, and no device keeps an old subscriber.</summary>
        internal static void Start()
        {
            Current = new Deployment();
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Current.Dispatcher));
            Microsoft.Phone.PhoneDevices.Reset();
        }
    }

    public enum MessageBoxResult { None, OK, Cancel }

    public static class MessageBox
    {
        // The phone shows the text and the user answers OK; here the text is reported and OK comes at once.
        public static MessageBoxResult Show(string messageBoxText)
        {
            Deployment.Report("MessageBox: " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly Queue<Action> queue = new Queue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        public void BeginInvoke(Action action)
        {
            lock (queue) queue.Enqueue(action);
        }

        /// <summary>Runs what is queued and the timers that are due, until neither is left.</summary>
        internal void RunPending()
        {
            while (Application.Current?.Ended == null)
            {
                Action next = null;
                lock (queue)
                    if (queue.Count > 0) next = queue.Dequeue();
                if (next == null)
                {
                    var timer = Timers.Find(t => t.Due <= DateTime.UtcNow);
                    if (timer == null) return;
                    timer.Due = DateTime.UtcNow + timer.Interval;
                    next = timer.RaiseTick;
                }
                Invoke(next);
            }
        }

        internal void Invoke(Action action)
        {
            try { action(); }
            catch (Exception e) { Application.Current.Fail(e); }
        }
    }

    public class DispatcherTimer
    {
        private readonly Dispatcher dispatcher = Deployment.Current.Dispatcher;
        internal DateTime Due;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            Due = DateTime.UtcNow + Interval;
            if (!dispatcher.Timers.Contains(this)) dispatcher.Timers.Add(this);
        }

        public void Stop() => dispatcher.Timers.Remove(this);

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Posts the work of other threads (WebClient's events among them) to the UI thread.</summary>
    internal class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher dispatcher;
        public DispatcherSynchronizationContext(Dispatcher dispatcher) { this.dispatcher = dispatcher; }
        public override void Post(SendOrPostCallback d, object state) => dispatcher.BeginInvoke(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
    }
}
