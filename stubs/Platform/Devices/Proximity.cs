// Stand-in for the phone's NFC device (Windows.Networking.Proximity) and the WinRT buffer it hands
// over: the phone stand-in's `nfc` command delivers a tag's NDEF message to the subscribers, off the
// UI thread as the phone does.
using System;
using System.Collections.Generic;
using Windows.Storage.Streams;

namespace Windows.Networking.Proximity
{
    public delegate void MessageReceivedHandler(ProximityDevice sender, ProximityMessage message);

    public sealed class ProximityDevice
    {
        private static ProximityDevice device = new ProximityDevice();
        private readonly Dictionary<long, (string type, MessageReceivedHandler handler)> subscriptions = new Dictionary<long, (string, MessageReceivedHandler)>();
        private long lastId;

        public static ProximityDevice GetDefault() => device;

        public long SubscribeForMessage(string messageType, MessageReceivedHandler messageReceivedHandler)
        {
            subscriptions.Add(++lastId, (messageType, messageReceivedHandler));
            return lastId;
        }

        public void StopSubscribingForMessage(long subscriptionId) => subscriptions.Remove(subscriptionId);

        internal static void Reset() => device = new ProximityDevice();

        /// <summary>A tag touches the phone: each subscriber to its type gets the message on a worker thread.</summary>
        internal static void Receive(string messageType, byte[] data)
        {
            var message = new ProximityMessage(new ByteBuffer(data));
            foreach (var (type, handler) in new List<(string, MessageReceivedHandler)>(device.subscriptions.Values))
                if (type == messageType)
                {
                    // What the handler throws reaches the app as an unhandled exception.
                    var worker = new System.Threading.Thread(() =>
                    {
                        try { handler(device, message); }
                        catch (Exception e) { System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => throw e); }
                    });
                    worker.Start();
                    worker.Join();
                }
        }
    }

    public sealed class ProximityMessage
    {
        internal ProximityMessage(IBuffer data) { Data = data; }
        public IBuffer Data { get; }
    }

    internal sealed class ByteBuffer : IBuffer
    {
        internal ByteBuffer(byte[] bytes) { Bytes = bytes; }
        internal byte[] Bytes { get; }
    }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer { }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static byte[] ToArray(this IBuffer source) =>
            (byte[])((global::Windows.Networking.Proximity.ByteBuffer)source).Bytes.Clone();
    }
}
