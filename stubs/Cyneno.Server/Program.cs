// Stand-in for Cyneno's REST server: start with `dotnet run --project stubs/Cyneno.Server -- --urls http://127.0.0.1:5080`.
Cyneno.Server.CynenoServer.Build(args).Run();
