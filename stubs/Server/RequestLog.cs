// Stand-in for the app's backend server: appends one JSON line per request to the log file.
using System.Text.Json.Nodes;

namespace GalbeRio.Stubs.Server;

public sealed class RequestLog
{
    private readonly string _path;
    private readonly object _lock = new();

    public RequestLog(string path)
    {
        _path = path;
        var dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }
    }

    public string FilePath => _path;

    /// <summary>Each line is written with its own open/append/close, so readers see it at once.</summary>
    public void Write(string method, string path, string query, string? contentType, JsonNode? body, int status, string source)
    {
        var line = new JsonObject
        {
            ["time"] = DateTime.UtcNow.ToString("o"),
            ["method"] = method,
            ["path"] = path,
            ["query"] = query,
            ["contentType"] = contentType,
            ["body"] = body,
            ["status"] = status,
            ["source"] = source,
        }.ToJsonString();

        lock (_lock)
        {
            File.AppendAllText(_path, line + "\n");
        }
    }
}
