// Game-server stand-in: the Download screen's resource list (res_hotupdate) and the files it names,
// served by GET /res/<id>. Master tables: data/master/<table>.csv (type 2, rows joined by "\r\n").
// Asset bundles: data/bundles.json {bundle: [asset names]} as "<bundle>_Android" (type 1) in the engine
// stand-in's bundle format. Versions: State["res_vercode"][id], default 1.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer;

public partial class Server
{
    /// <summary>Resource id -> type (2 master table, 1 asset bundle).</summary>
    internal Dictionary<string, int> ResourceIds()
    {
        var ids = Directory.GetFiles(Path.Combine(DataDir, "master"), "*.csv").Order().ToDictionary(Path.GetFileNameWithoutExtension, _ => 2);
        foreach (var b in JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "bundles.json"))).AsObject()) ids[b.Key + "_Android"] = 1;
        return ids;
    }

    /// <summary>The bytes of a resource as listed (null if unknown).</summary>
    internal byte[] ResourceBytes(string id)
    {
        if (!ResourceIds().TryGetValue(id, out var type)) return null;
        if (type == 2) return Encoding.UTF8.GetBytes(string.Join("\r\n", Master(id).Select(row => string.Join(",", row))) + "\r\n");
        var names = JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "bundles.json")))[id[..^"_Android".Length]].AsArray();
        return Encoding.UTF8.GetBytes("UnityStandInAssetBundle\n" + string.Concat(names.Select(n => n + "\n")));
    }

    // {data: encrypted {platform, app_ver}} -> {data:{res:[{<id>:{type, vercode, remotePath, hash}}, ...]}}
    object res_hotupdate(Request r) => new
    {
        data = new
        {
            res = ResourceIds().Select(e => new Dictionary<string, object>
            {
                [e.Key] = new
                {
                    type = e.Value,
                    vercode = State["res_vercode"]?[e.Key] is JsonNode v ? I(v) : 1,
                    remotePath = $"http://127.0.0.1:{Port}/res/{e.Key}",
                    hash = Convert.ToBase64String(SHA256.HashData(ResourceBytes(e.Key))),
                }
            }),
        },
    };
}
