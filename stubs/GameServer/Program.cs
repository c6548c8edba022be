// The game's server stand-in: starts GameServer.Server on the given URL (default http://127.0.0.1:5080/) until killed.
using GameServer;

string dir = AppContext.BaseDirectory;
string src = Path.GetFullPath(Path.Combine(dir, "../../../"));	// the project folder when run by `dotnet run`
string home = File.Exists(Path.Combine(src, "seed.json")) ? src : dir;
Server server = new Server(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/", Path.Combine(home, "seed.json"), Path.Combine(home, "assets"));
server.Start();
Console.WriteLine("Game server stand-in listening on " + server.Prefix);
Thread.Sleep(Timeout.Infinite);
