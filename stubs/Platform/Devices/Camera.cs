// Stand-in for the phone's camera and vibration (Microsoft.Devices): the camera's preview is the
// picture that the phone stand-in's `camera` command puts in view, its camera key's half-press is the
// `shutter` command, and what the devices do is reported to the phone.
using System;
using System.Windows;

namespace Microsoft.Devices
{
    public enum FlashMode { On, Off, Auto, RedEyeReduction }

    public class CameraOperationCompletedEventArgs : EventArgs
    {
        public CameraOperationCompletedEventArgs(bool succeeded) { Succeeded = succeeded; }
        public bool Succeeded { get; }
    }

    public class PhotoCamera : IDisposable
    {
        /// <summary>What the camera sees: ARGB pixels, row by row, or null.</summary>
        internal static int[] Scene;
        internal static int SceneWidth, SceneHeight;
        internal static PhotoCamera InUse;

        public event EventHandler<CameraOperationCompletedEventArgs> Initialized;
        public event EventHandler<CameraOperationCompletedEventArgs> AutoFocusCompleted;
        public Size PreviewResolution { get; } = new Size(640, 480);
        public FlashMode FlashMode { get; set; }

        internal static void Reset()
        {
            Scene = null;
            InUse = null;
            CameraButtons.Reset();
        }

        // The camera starts once a brush shows it, and says so after the call.
        internal void Start()
        {
            var ok = InUse == null;
            if (ok) InUse = this;
            Deployment.Report(ok ? "Camera: on" : "Camera: in use");
            Deployment.Current.Dispatcher.BeginInvoke(() => Initialized?.Invoke(this, new CameraOperationCompletedEventArgs(ok)));
        }

        /// <summary>The preview, the scene centred in it on black.</summary>
        public void GetPreviewBufferArgb32(int[] pixelData)
        {
            int width = (int)PreviewResolution.Width, height = (int)PreviewResolution.Height;
            Array.Fill(pixelData, unchecked((int)0xFF000000));
            if (Scene == null) return;
            int left = (width - SceneWidth) / 2, top = (height - SceneHeight) / 2;
            for (int y = Math.Max(0, top); y < Math.Min(height, top + SceneHeight); y++)
                for (int x = Math.Max(0, left); x < Math.Min(width, left + SceneWidth); x++)
                    pixelData[y * width + x] = Scene[(y - top) * SceneWidth + x - left];
        }

        public void Focus()
        {
            Deployment.Report("Camera: focusing");
            Deployment.Current.Dispatcher.BeginInvoke(() => AutoFocusCompleted?.Invoke(this, new CameraOperationCompletedEventArgs(true)));
        }

        public void Dispose()
        {
            if (InUse != this) return;
            InUse = null;
            Deployment.Report("Camera: off");
        }
    }

    public static class CameraButtons
    {
        public static event EventHandler ShutterKeyHalfPressed;
        internal static void HalfPress() => ShutterKeyHalfPressed?.Invoke(null, EventArgs.Empty);
        internal static void Reset() => ShutterKeyHalfPressed = null;
    }

    public class VibrateController
    {
        public static VibrateController Default { get; } = new VibrateController();

        public void Start(TimeSpan duration) => Deployment.Report($"Vibrates {duration.TotalMilliseconds} ms");
    }
}
