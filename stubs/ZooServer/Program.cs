// The zoo's GPX server stand-in: `dotnet run --project stubs/ZooServer [-- PORT]` (8089 by default).
using System;
using System.Threading;

var port = args.Length > 0 ? int.Parse(args[0]) : 8089;
using var server = new ZooServer.Server(port);
Console.WriteLine($"Serving the zoo's GPX files at http://127.0.0.1:{port}/zoo/ (use it as http_proxy).");
Thread.Sleep(Timeout.Infinite);
