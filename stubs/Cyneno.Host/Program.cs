// Stand-in for the phone platform: the console program that runs Cyneno with its screens as text.
//
// dotnet run --project stubs/Cyneno.Host -- [--api URL] [--data DIR] [--name NAME] [--email EMAIL]
// Reads commands from standard input, one a line, and prints the screen after each (lines "> ..."
// first: notices such as shares or a command that did nothing). N is an element's [N] on the last screen.
//   tap N | type N TEXT | toggle N | pick N VALUE (item text or index, yyyy-MM-dd, HH:mm)
//   swipe N left|right|up|down | drag N M | back | sleep | resume | wait SECONDS | notifications | quit
using System;
using Cyneno.Host;

var options = new HostOptions { Data = "cyneno-data" };
for (var i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--api": options.Api = args[i + 1]; break;
        case "--data": options.Data = args[i + 1]; break;
        case "--name": options.Name = args[i + 1]; break;
        case "--email": options.Email = args[i + 1]; break;
        default:
            Console.Error.WriteLine("usage: Cyneno.Host [--api URL] [--data DIR] [--name NAME] [--email EMAIL]");
            return 2;
    }
}
var host = CynenoHost.Start(options);
Console.Write(host.Screen());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    Console.WriteLine();
    Console.WriteLine("$ " + line.Trim());
    Console.Write(host.Run(line));
}
return 0;
