// Stand-in for the app's backend server: answers every request from the data folder, the /token
// users file or the bodies stored in memory (see README.md for the rules).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;

namespace GalbeRio.Stubs.Server;

public sealed class StubHandler
{
    /// <summary>
    /// Reply when nothing else applies. Both app clients accept it: the v1 client reads it as a
    /// validation error with no code, the v2 client as an envelope with no errors and no data.
    /// </summary>
    public const string EmptyReply = "{\"errors\":[]}";

    private const string BadCredentials =
        "{\"error\":\"invalid_grant\",\"error_description\":\"The user name or password is incorrect.\"}";

    private readonly string _dataDir;
    private readonly RequestLog _log;
    private readonly ConcurrentDictionary<string, string> _stored = new(StringComparer.OrdinalIgnoreCase);

    private sealed record Reply(int Status, string Body, string Source);

    public StubHandler(string dataDir, RequestLog log)
    {
        _dataDir = dataDir;
        _log = log;
    }

    public async Task HandleAsync(HttpContext context)
    {
        var request = context.Request;
        var method = request.Method.ToUpperInvariant();
        var path = request.Path.Value ?? "/";
        var key = path.Length > 1 ? path.TrimEnd('/') : path;

        string? body = null;
        JsonObject? multipart = null;
        if (request.ContentType?.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) == true)
        {
            multipart = DescribeForm(await request.ReadFormAsync());
        }
        else
        {
            body = await new StreamReader(request.Body).ReadToEndAsync();
        }

        JsonNode? loggedBody = multipart?.DeepClone() ?? ParseJson(body) ?? (string.IsNullOrEmpty(body) ? null : JsonValue.Create(body));
        Reply reply;
        if (method == "POST" && key.EndsWith("/token", StringComparison.OrdinalIgnoreCase))
        {
            var form = QueryHelpers.ParseQuery(body ?? "");
            reply = Token(form);
            loggedBody = new JsonObject(form.Select(f => KeyValuePair.Create(f.Key,
                (JsonNode?)(f.Key == "password" ? "***" : f.Value.ToString()))));
        }
        else
        {
            reply = Respond(method == "HEAD" ? "GET" : method, key, request.Query, body, multipart);
        }

        _log.Write(method, path, request.QueryString.Value ?? "", request.ContentType, loggedBody, reply.Status, reply.Source);

        context.Response.StatusCode = reply.Status;
        context.Response.ContentType = "application/json; charset=utf-8";
        await context.Response.WriteAsync(reply.Body);
    }

    private Reply Respond(string method, string key, IQueryCollection query, string? body, JsonObject? multipart)
    {
        var file = FindFile(method, key, query);
        switch (method)
        {
            case "GET":
                if (_stored.TryGetValue(key, out var stored))
                {
                    return new Reply(200, stored, "stored");
                }
                return file != null ? FromFile(file) : new Reply(404, EmptyReply, "none");

            case "DELETE":
                _stored.TryRemove(key, out _);
                return file != null ? FromFile(file) : new Reply(200, EmptyReply, "none");

            default:
                string? toStore = null;
                if (multipart != null)
                {
                    toStore = FileRecord(multipart);
                }
                else if (ParseJson(body) != null)
                {
                    toStore = body;
                }
                if (toStore != null)
                {
                    _stored[key] = toStore;
                }
                if (file != null)
                {
                    return FromFile(file);
                }
                return multipart != null ? new Reply(200, toStore!, "upload") : new Reply(200, EmptyReply, "none");
        }
    }

    /// <summary>
    /// Tries, in order: the exact path, then the path with numeric/GUID segments as "_"; for each,
    /// first "NAME@key=value" for every query pair, then NAME; each name first under data/METHOD/,
    /// then directly under data/.
    /// </summary>
    private string? FindFile(string method, string key, IQueryCollection query)
    {
        var segments = key.Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (segments.Length == 0 || segments.Any(s => s == "." || s == ".." || s.Contains('\\')))
        {
            return null;
        }

        var exact = string.Join('/', segments);
        var wild = string.Join('/', segments.Select(s => s.All(char.IsDigit) || Guid.TryParse(s, out _) ? "_" : s));
        var queryNames = query
            .Select(q => $"@{q.Key}={q.Value}")
            .Where(q => q.Length < 120 && !q.Contains('/') && !q.Contains('\\'))
            .ToList();

        foreach (var name in exact == wild ? new[] { exact } : new[] { exact, wild })
        {
            foreach (var candidate in queryNames.Select(q => name + q).Append(name))
            {
                foreach (var dir in new[] { Path.Combine(_dataDir, method), _dataDir })
                {
                    var file = Path.Combine(dir, candidate + ".json");
                    if (File.Exists(file))
                    {
                        return file;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Serves the file as it is, unless it is an object with a "$status" member: then that is the
    /// HTTP status and "$body" (default {}) is the body.
    /// </summary>
    private Reply FromFile(string file)
    {
        var text = File.ReadAllText(file);
        var source = Path.GetRelativePath(_dataDir, file).Replace('\\', '/');
        if (ParseJson(text) is JsonObject obj && obj["$status"] is JsonValue status)
        {
            return new Reply(status.GetValue<int>(), obj["$body"]?.ToJsonString() ?? "{}", source);
        }
        return new Reply(200, text, source);
    }

    private Reply Token(Dictionary<string, Microsoft.Extensions.Primitives.StringValues> form)
    {
        if (form.GetValueOrDefault("grant_type").ToString() != "password")
        {
            return new Reply(400, "{\"error\":\"unsupported_grant_type\"}", "token");
        }

        var username = form.GetValueOrDefault("username").ToString();
        var password = form.GetValueOrDefault("password").ToString();
        var usersFile = Path.Combine(_dataDir, "users.json");
        var users = File.Exists(usersFile) ? ParseJson(File.ReadAllText(usersFile)) as JsonArray : null;
        var user = users?.OfType<JsonObject>().FirstOrDefault(u =>
            string.Equals(u["username"]?.ToString(), username, StringComparison.OrdinalIgnoreCase)
            && u["password"]?.ToString() == password);
        if (user == null)
        {
            var invalid = Path.Combine(_dataDir, "token-invalid.json");
            return File.Exists(invalid) ? FromFile(invalid) : new Reply(400, BadCredentials, "token");
        }

        var token = NewToken();
        var now = DateTime.UtcNow;
        var expires = now.AddDays(14);
        var reply = new JsonObject
        {
            ["access_token"] = token,
            ["token_type"] = "bearer",
            ["expires_in"] = (int)(expires - now).TotalSeconds,
            ["issued"] = now.ToString("R"),
            ["expires"] = expires.ToString("R"),
            ["accessToken"] = token,
            ["accessTokenExpirationDateTimeFormatted"] = expires.ToString("dd/MM/yyyy HH:mm:ss"),
            ["refreshToken"] = NewToken(),
        };
        foreach (var (name, value) in user)
        {
            if (name != "password")
            {
                reply[name] = value?.DeepClone();
            }
        }
        return new Reply(200, reply.ToJsonString(), "token");
    }

    private static JsonObject DescribeForm(IFormCollection form)
    {
        var fields = new JsonObject();
        foreach (var (name, value) in form)
        {
            fields[name] = value.ToString();
        }
        var files = new JsonArray();
        foreach (var f in form.Files)
        {
            files.Add(new JsonObject { ["name"] = f.Name, ["fileName"] = f.FileName, ["length"] = f.Length });
        }
        return new JsonObject { ["fields"] = fields, ["files"] = files };
    }

    /// <summary>An upload answer in the v2 envelope, naming the first uploaded file.</summary>
    private static string FileRecord(JsonObject multipart)
    {
        var fileName = (multipart["files"] as JsonArray)?.FirstOrDefault()?["fileName"]?.ToString() ?? "file";
        var fileId = Guid.NewGuid().ToString();
        var record = new JsonObject
        {
            ["errors"] = new JsonArray(),
            ["data"] = new JsonObject
            {
                ["fileId"] = fileId,
                ["fileName"] = fileName,
                ["filePath"] = $"files/{fileId}/{fileName}",
                ["fileUrl"] = $"http://127.0.0.1/files/{fileId}/{fileName}",
            },
        };
        return record.ToJsonString();
    }

    private static string NewToken() => Base64UrlTextEncoder.Encode(RandomNumberGenerator.GetBytes(32));

    private static JsonNode? ParseJson(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }
        try
        {
            return JsonNode.Parse(text);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
