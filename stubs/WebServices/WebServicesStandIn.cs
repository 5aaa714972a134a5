// Stand-in for the game's web services: the remote-config status, the weekly featured track, the in-app
// optimization variation and the Google Play receipt validation, served by one HttpListener on 127.0.0.1.
// Requests arrive as /HOST/PATH (see UnityWebRequest's WEB_SERVICES_URL rewriting); every answer comes from
// the settings below and the request. Receipt tokens are refused unless a test has called MarkTokenValid.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public sealed class WebServicesStandIn : IDisposable
{
    public sealed class FeaturedTrack
    {
        public string Id = "track-1";
        public string Key = "featured_track";
        public string DisplayName = "Featured Track";
        public int Duration = 180;
        public bool Muted;
        public bool Preview;
        public string PreferredSkin = "";
    }

    readonly HttpListener listener;
    // The server's record outlives one start of the app.
    static readonly HashSet<string> validTokens = new HashSet<string>();

    public string Url { get; }
    /// <summary>"deployed" or "dev"; any other value reads as not deployed in the app.</summary>
    public string Status { get; set; } = "deployed";
    public FeaturedTrack WeeklyFeaturedTrack { get; } = new FeaturedTrack();
    /// <summary>The variation answered per test key; an unknown key gets 404.</summary>
    public ConcurrentDictionary<string, string> Variations { get; } = new ConcurrentDictionary<string, string>(
        new Dictionary<string, string> { ["test_0001"] = "subscription.monthly.07.19.99", ["carousel_0001"] = "control" });

    WebServicesStandIn(HttpListener listener, string url)
    {
        this.listener = listener;
        Url = url;
    }

    public static WebServicesStandIn Start()
    {
        for (int attempt = 0; ; attempt++)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var url = $"http://127.0.0.1:{port}";
            var listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            try { listener.Start(); }
            catch (HttpListenerException) when (attempt < 5) { listener.Close(); continue; }
            var services = new WebServicesStandIn(listener, url);
            Task.Run(services.Serve);
            Environment.SetEnvironmentVariable("WEB_SERVICES_URL", url);
            return services;
        }
    }

    /// <summary>For tests only: the validation service accepts this purchase token from now on.</summary>
    public void MarkTokenValid(string token)
    {
        lock (validTokens) validTokens.Add(token);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Handle(context));
        }
    }

    void Handle(HttpListenerContext context)
    {
        int code;
        object answer;
        try
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            (code, answer) = Answer(context.Request, context.Request.Url.AbsolutePath.TrimStart('/'), body);
        }
        catch (JsonException e) { (code, answer) = (400, new { error = e.Message }); }
        catch (Exception e) when (e is KeyNotFoundException || e is InvalidOperationException) { (code, answer) = (400, new { error = e.Message }); }
        try
        {
            var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
            context.Response.StatusCode = code;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception) { }
    }

    (int, object) Answer(HttpListenerRequest request, string route, string body)
    {
        bool post = request.HttpMethod == "POST";
        switch (route)
        {
            case "remote-config.example/remote-config-learning-guitar" when !post:
                if (request.QueryString["version"] == null || request.QueryString["platform"] == null) return (400, new { error = "version and platform are required" });
                return (200, new Dictionary<string, object> { ["status"] = Status });

            case "featured-tracks.example/weekly-featured-track-learning-guitar" when !post:
                if (string.IsNullOrEmpty(request.QueryString["platform"])) return (400, new { error = "platform is required" });
                var t = WeeklyFeaturedTrack;
                return (200, new Dictionary<string, object>
                {
                    ["id"] = t.Id, ["key"] = t.Key, ["displayName"] = t.DisplayName, ["duration"] = t.Duration,
                    ["muted"] = t.Muted, ["preview"] = t.Preview, ["preferredSkin"] = t.PreferredSkin,
                });

            case "optimization.example/v1/inapp-optimization/resolve-variation" when post:
            case "dev.optimization.example/v1/inapp-optimization/resolve-variation" when post:
            {
                using var json = JsonDocument.Parse(body);
                var testKey = json.RootElement.GetProperty("test_key").GetString();
                if (testKey == null || !Variations.TryGetValue(testKey, out var variation)) return (404, new { error = "unknown test " + testKey });
                return (200, new Dictionary<string, object>
                {
                    ["variation"] = variation, ["user_group_key"] = testKey + ":" + variation, ["test_id"] = testKey,
                });
            }

            case "validation.example/0.4/in_app/validation/android" when post:
            case "dev.validation.example/0.4/in_app/validation/android" when post:
            {
                if (string.IsNullOrEmpty(request.Headers["X-End-App-Id"]) || string.IsNullOrEmpty(request.Headers["X-End-Key"]))
                    return (401, new { error = "missing app id or key" });
                using var json = JsonDocument.Parse(body);
                var results = json.RootElement.GetProperty("in_apps").EnumerateArray().Select(app =>
                {
                    var token = app.GetProperty("token").GetString();
                    bool valid;
                    lock (validTokens) valid = token != null && validTokens.Contains(token);
                    return new Dictionary<string, object> { ["sku"] = app.GetProperty("sku").GetString(), ["validated"] = valid };
                }).ToList();
                return (200, new Dictionary<string, object> { ["validation"] = results });
            }

            default:
                return (404, new { error = "no service at " + route });
        }
    }

    public void Dispose()
    {
        if (Environment.GetEnvironmentVariable("WEB_SERVICES_URL") == Url) Environment.SetEnvironmentVariable("WEB_SERVICES_URL", null);
        try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
    }
}
