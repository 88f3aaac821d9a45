// Stand-in for the Windows Phone Toolkit's CustomMessageBox: a box with a caption, a message and two
// buttons; the phone stand-in shows it and taps its buttons, and its back key dismisses it.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Controls
{
    public enum CustomMessageBoxResult { LeftButton, RightButton, None }

    public class DismissedEventArgs : EventArgs
    {
        public DismissedEventArgs(CustomMessageBoxResult result) { Result = result; }
        public CustomMessageBoxResult Result { get; }
    }

    public class CustomMessageBox
    {
        /// <summary>The boxes on screen, the newest last.</summary>
        internal static readonly List<CustomMessageBox> Open = new List<CustomMessageBox>();

        public string Caption { get; set; }
        public string Message { get; set; }
        public object LeftButtonContent { get; set; }
        public object RightButtonContent { get; set; }
        public event EventHandler<DismissedEventArgs> Dismissed;

        public void Show() => Open.Add(this);

        internal void Dismiss(CustomMessageBoxResult result)
        {
            Open.Remove(this);
            Dismissed?.Invoke(this, new DismissedEventArgs(result));
        }
    }
}
