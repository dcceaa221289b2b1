// Game-server stand-in: the account service (/id/api/) and the game API (/game2/api/) of the game on
// 127.0.0.1 over HttpListener. Requests are POST forms (nested values as JSON text), replies JSON objects.
// One handler per endpoint: a method `object endpoint_name(Request r)` of this partial class, found by
// name (Handlers/*.cs add them). State is the seed data file as a mutable JSON tree.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer;

/// <summary>One request as the server received it: endpoint (last path segment) and form fields.</summary>
public class Request
{
    public string Method { get; init; }
    public string Endpoint { get; init; }
    public Dictionary<string, string> Form { get; init; }
    public string this[string key] => Form.TryGetValue(key, out var v) ? v : null;
    /// <summary>A nested field (sent as JSON text), parsed.</summary>
    public JsonNode Json(string key) => string.IsNullOrEmpty(this[key]) ? null : JsonNode.Parse(this[key]);
}

/// <summary>Thrown by a handler to answer with a non-200 HTTP status.</summary>
public class ApiError(int status) : Exception("HTTP " + status) { public int Status { get; } = status; }

public partial class Server
{
    static readonly JsonSerializerOptions JsonOpts = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly object gate = new();
    readonly List<Request> log = new();
    HttpListener listener;

    public string DataDir { get; }
    /// <summary>The seed data (data/seed.json) with everything the game changed since.</summary>
    public JsonObject State { get; set; }
    /// <summary>Endpoint name -> handler; tests may replace or add entries.</summary>
    public Dictionary<string, Func<Request, object>> Handlers { get; } = new();
    /// <summary>Test hook: the resource id (e.g. "se_Android") whose served bytes do not match its hash.</summary>
    public string CorruptResource { get; set; }
    /// <summary>The server's clock (daily login, stamina recovery).</summary>
    public Func<DateTime> Clock { get; set; } = () => DateTime.Now;
    public int Port { get; private set; }
    public string AccountDomain => $"http://127.0.0.1:{Port}/id/api/";
    public string GameDomain => $"http://127.0.0.1:{Port}/game2/api/";
    public IReadOnlyList<Request> Requests { get { lock (log) return log.ToArray(); } }

    public Server(string dataDir = null)
    {
        DataDir = dataDir ?? Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "data");
        State = JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "seed.json"))).AsObject();
        // Each area's seed (seed.<area>.json) adds its keys; objects present in both are merged.
        foreach (var file in Directory.GetFiles(DataDir, "seed.*.json").OrderBy(f => f))
            Merge(State, JsonNode.Parse(File.ReadAllText(file)).AsObject());
        foreach (var m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            if (m.ReturnType == typeof(object) && m.GetParameters() is [{ ParameterType: var t }] && t == typeof(Request))
                Handlers[m.Name] = m.CreateDelegate<Func<Request, object>>(this);
    }

    static void Merge(JsonObject into, JsonObject from)
    {
        foreach (var (key, value) in from.ToArray())
            if (into[key] is JsonObject a && value is JsonObject b) Merge(a, b);
            else into[key] = value?.DeepClone();
    }

    /// <summary>Starts listening on 127.0.0.1:port (0 = a free port) and returns the port.</summary>
    public int Start(int port = 0)
    {
        if (port == 0) { var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop(); }
        Port = port;
        listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        new Thread(Loop) { IsBackground = true, Name = "GameServer" }.Start();
        return port;
    }

    public void Stop() { listener?.Close(); listener = null; }

    void Loop()
    {
        var l = listener;
        while (l.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = l.GetContext(); } catch (Exception) { return; }
            try { Handle(ctx); } catch (Exception e) { Console.Error.WriteLine("GameServer: " + e.Message); }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var name = ctx.Request.Url.Segments[^1].Trim('/');
        var form = new Dictionary<string, string>();
        if (ctx.Request.HasEntityBody)
            foreach (var pair in new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
            }
        var req = new Request { Method = ctx.Request.HttpMethod, Endpoint = name, Form = form };
        lock (log) log.Add(req);
        int status = 200; byte[] body;
        string type = "application/json; charset=utf-8";
        try
        {
            lock (gate)
            {
                if (req.Method == "GET")
                {
                    body = ResourceBytes(name) ?? throw new ApiError(404);
                    if (name == CorruptResource) body = [.. body, (byte)'!'];
                    type = "application/octet-stream";
                }
                else
                {
                    if (!Handlers.TryGetValue(name, out var h)) throw new ApiError(404);
                    body = JsonSerializer.SerializeToUtf8Bytes(h(req) ?? new { }, JsonOpts);
                }
            }
        }
        catch (ApiError e) { status = e.Status; body = Encoding.UTF8.GetBytes("{}"); }
        catch (Exception e) { Console.Error.WriteLine($"GameServer {name}: {e}"); status = 500; body = Encoding.UTF8.GetBytes("{}"); }
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body);
        ctx.Response.Close();
    }

    // Helpers for handlers: JSON values as int/bool/string whatever their JSON kind.
    internal static int I(JsonNode n) => n == null ? 0 : (int)double.Parse(n.ToString(), CultureInfo.InvariantCulture);
    /// <summary>A form field as a number (0 when absent).</summary>
    internal static int FormInt(Request r, string key) => I(JsonValue.Create(r[key]));
    internal static bool B(JsonNode n) => n != null && n.ToString() is "true" or "1";
    internal static string Rand(int length, string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789")
        => new(Enumerable.Range(0, length).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());

    /// <summary>The user a request names by its `user_id` field (401 if unknown).</summary>
    internal JsonObject User(Request r) => State["users"]?[r["user_id"] ?? ""]?.AsObject() ?? throw new ApiError(401);

    /// <summary>Rows of a master table in data/master (cells as text).</summary>
    internal string[][] Master(string table)
        => File.ReadAllLines(Path.Combine(DataDir, "master", table + ".csv")).Where(l => l.Length > 0).Select(l => l.Split(',')).ToArray();

    public static void Main(string[] args)
    {
        int i = Array.IndexOf(args, "--port");
        var server = new Server();
        server.Start(i >= 0 ? int.Parse(args[i + 1]) : 8080);
        Console.WriteLine($"export ALLEVAN_API_DOMAIN={server.AccountDomain}");
        Console.WriteLine($"export OYAJI_API_DOMAIN={server.GameDomain}");
        Thread.Sleep(Timeout.Infinite);
    }
}
