using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The phone platform is one static phone: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DP.Tests
{
    /// <summary>A phone stand-in booting the real App; each command gives back what the phone printed.</summary>
    public sealed class TestPhone
    {
        /// <summary>The port of the zoo's server stand-in, the phone's HTTP proxy.</summary>
        public static readonly int ServerPort;
        private readonly StringWriter output = new StringWriter();
        private readonly Phone.Phone phone;

        static TestPhone()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ServerPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ServerPort);
        }

        /// <summary>Boots the app; unless kept, the app's isolated storage starts empty, as after an install.</summary>
        public TestPhone(string launchUri = null, bool keepStorage = false)
        {
            if (!keepStorage)
            {
                using var store = IsolatedStorageFile.GetUserStoreForApplication();
                foreach (var file in store.GetFileNames()) store.DeleteFile(file);
            }
            phone = new Phone.Phone(output);
            phone.Boot(launchUri);
            Screen = output.ToString();
        }

        public string Screen { get; private set; }
        public bool Ended => phone.Ended;

        /// <summary>Runs the commands; returns what the last one printed.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                output.GetStringBuilder().Clear();
                phone.Execute(command);
                Screen = output.ToString();
            }
            return Screen;
        }

        /// <summary>Stores sample files of the zoo's server as the app's download does.</summary>
        public static void Store(params string[] names)
        {
            foreach (var name in names)
            {
                using var file = File.OpenRead(Sample(name));
                Gpx.SaveGpx(file, name);
            }
        }

        public static string Sample(string name) => Path.Combine(AppContext.BaseDirectory, "zoo", name);
    }
}
