// Stand-in for the app's backend server: starts the fake on 127.0.0.1 and works out its default settings.
using System.Reflection;

namespace GalbeRio.Stubs.Server;

public static class StubServer
{
    public const string DefaultUrl = "http://127.0.0.1:5080";

    /// <summary>
    /// The project's own data/ folder when it exists (the path is baked in at build time),
    /// otherwise data/ next to the executable.
    /// </summary>
    public static string DefaultDataDir
    {
        get
        {
            var projectDir = typeof(StubServer).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .FirstOrDefault(a => a.Key == "StubServerProjectDir")?.Value;
            if (projectDir != null && Directory.Exists(Path.Combine(projectDir, "data")))
            {
                return Path.Combine(projectDir, "data");
            }
            return Path.Combine(AppContext.BaseDirectory, "data");
        }
    }

    /// <summary>request-log.jsonl in the parent folder of the data folder.</summary>
    public static string DefaultLogFile(string dataDir)
    {
        var parent = Path.GetDirectoryName(Path.GetFullPath(dataDir).TrimEnd('/', '\\'));
        return Path.Combine(parent ?? ".", "request-log.jsonl");
    }

    /// <summary>
    /// Builds and starts the server. Only the port of <paramref name="url"/> is used: the server
    /// always binds http://127.0.0.1. Port 0 picks a free port; read the real address from
    /// app.Urls once this returns. Stop it with app.StopAsync() or DisposeAsync().
    /// </summary>
    public static WebApplication Start(string url, string dataDir, string logFile)
    {
        var app = Build(url, dataDir, logFile);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    public static WebApplication Build(string url, string dataDir, string logFile)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
        {
            ContentRootPath = AppContext.BaseDirectory,
            ApplicationName = typeof(StubServer).Assembly.GetName().Name,
        });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);

        var app = builder.Build();
        app.Urls.Clear();
        app.Urls.Add(LoopbackUrl(url));

        var handler = new StubHandler(Path.GetFullPath(dataDir), new RequestLog(Path.GetFullPath(logFile)));
        app.Run(handler.HandleAsync);
        return app;
    }

    /// <summary>http://127.0.0.1:PORT from the first of a ';'-separated list of URLs.</summary>
    private static string LoopbackUrl(string url)
    {
        var first = url.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .FirstOrDefault() ?? DefaultUrl;
        var uri = new Uri(first.Replace("://*", "://localhost").Replace("://+", "://localhost"));
        return $"http://127.0.0.1:{uri.Port}";
    }
}
