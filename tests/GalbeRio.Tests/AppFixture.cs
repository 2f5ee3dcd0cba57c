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

        /// <summary>The requests the server has seen, oldest first, as (method, path, body).</summary>
        public (string Method, string Path, JsonElement Body)[] Requests()
        {
            if (!File.Exists(LogFile))
            {
                return Array.Empty<(string, string, JsonElement)>();
            }
            using (var stream = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries)
                    .Select(line => JsonDocument.Parse(line).RootElement)
                    .Select(e => (e.GetProperty("method").GetString(), e.GetProperty("path").GetString(), e.GetProperty("body")))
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
