using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using GalbeRio.Client;
using GalbeRio.Stubs.Phone;
using GalbeRio.Stubs.Server;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace GalbeRio.Tests
{
    /// <summary>
    /// One phone and one backend stand-in for the whole run, on the address config.xml names.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public Phone Phone { get; }
        public string LogFile { get; } = Path.Combine(Path.GetTempPath(), $"galberio-requests-{Guid.NewGuid():N}.jsonl");
        readonly WebApplication _server;

        public AppFixture()
        {
            Phone = Phone.Boot();
            _server = StubServer.Start(StubServer.DefaultUrl, StubServer.DefaultDataDir, LogFile);
            AppSettingsManager.Instance.SetServer(ServerEnum.Au);
        }

        /// <summary>The requests the server has seen, oldest first, as (method, path, query
        /// unescaped, body).</summary>
        public (string Method, string Path, string Query, JsonElement Body)[] Requests()
        {
            if (!File.Exists(LogFile))
            {
                return Array.Empty<(string, string, string, JsonElement)>();
            }
            using (var stream = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                // A line still being written has no line end yet and is left for the next read.
                var text = reader.ReadToEnd();
                return text.Substring(0, text.LastIndexOf('\n') + 1).Split('\n', StringSplitOptions.RemoveEmptyEntries)
                    .Select(line => JsonDocument.Parse(line).RootElement)
                    .Select(e => (e.GetProperty("method").GetString(), e.GetProperty("path").GetString(), Uri.UnescapeDataString(e.GetProperty("query").GetString()), e.GetProperty("body")))
                    .ToArray();
            }
        }

        public void Dispose()
        {
            _server.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
