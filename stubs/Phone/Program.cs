// The phone stand-in's console: `dotnet run --project stubs/Phone [-- URI]`, then one command a line.
using System;
using System.Text;

Console.OutputEncoding = Encoding.UTF8;
var phone = new Phone.Phone(Console.Out);
phone.Boot(args.Length > 0 ? args[0] : null);
string line;
while (!phone.Ended && (line = Console.ReadLine()) != null && phone.Execute(line)) { }
