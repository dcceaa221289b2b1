// Game-server stand-in: account service endpoints (TitleManager's login chain, transfer codes).
// State["accounts"]: [{id, device (the game's uuid), token (session), user_id, inheriting_code}].
using System.Text.Json.Nodes;

namespace GameServer;

public partial class Server
{
    JsonArray Accounts => State["accounts"].AsArray();
    JsonObject AccountBy(string key, string value)
        => Accounts.Select(a => a.AsObject()).FirstOrDefault(a => !string.IsNullOrEmpty(value) && a[key]?.ToString() == value);

    object account_start(Request r) => new { random = Rand(16), salt = Rand(16) };

    // {api:{salt, certification, id:"", token:uuid}, payload, app}: an account for a device that has none.
    object account_register(Request r)
    {
        var device = r.Json("api")?["token"]?.ToString();
        if (string.IsNullOrEmpty(device)) throw new ApiError(400);
        if (AccountBy("device", device) == null)
            Accounts.Add(new JsonObject { ["id"] = (10000001 + Accounts.Count).ToString(), ["device"] = device, ["token"] = Rand(32), ["user_id"] = null, ["inheriting_code"] = null });
        return null;
    }

    // {api:{certification, id, token:uuid}} -> {allevan:{id, token}}
    object account_login(Request r)
    {
        var api = r.Json("api");
        var a = AccountBy("device", api?["token"]?.ToString()) ?? throw new ApiError(401);
        return new { allevan = new { id = a["id"], token = a["token"] } };
    }

    // {user:{id, token}, api|API:{user_id}} -> {inheriting}: the account's one-time transfer code, new once a transfer has used the last.
    object inheriting_code(Request r)
    {
        var user = r.Json("user");
        var a = AccountBy("id", user?["id"]?.ToString());
        if (a == null || a["token"]?.ToString() != user?["token"]?.ToString()) throw new ApiError(401);
        a["inheriting_code"] ??= Rand(8);
        return new { inheriting = a["inheriting_code"] };
    }

    // {api:{id, inheritingcode, token:uuid}} -> {allevan:{id, token}} and the account moves to this device,
    // or {code}: 201 no such id, 203 same device, 301 wrong code.
    object inheriting_check(Request r)
    {
        var api = r.Json("api");
        string device = api?["token"]?.ToString(), code = api?["inheritingcode"]?.ToString();
        var a = AccountBy("id", api?["id"]?.ToString());
        if (a == null) return new { code = 201 };
        if (a["device"]?.ToString() == device) return new { code = 203 };
        if (a["inheriting_code"] == null || a["inheriting_code"].ToString() != code) return new { code = 301 };
        foreach (var other in Accounts) if (other["device"]?.ToString() == device) other["device"] = null;
        a["device"] = device;
        a["inheriting_code"] = null;
        return new { allevan = new { id = a["id"], token = a["token"] } };
    }
}
