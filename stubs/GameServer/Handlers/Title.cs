// Game-server stand-in: game API endpoints of the Title, Tutorial and options screens (user login,
// registration, user data, name, tutorial step, notices). State["users"][user_id] = a copy of
// State["new_user"] made at registration: {user_data:{...}, tutorial, *_list_data, last_login, stamina_at}.
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer;

public partial class Server
{
    /// <summary>The account of the last user_login (userdata_registuser carries no identity).</summary>
    public string SessionAccount { get; set; }

    object system_appver(Request r) => new { app_ver = State["app_ver"] };

    // {token, id} -> {} or, in maintenance, {maintenance_flag, maintenance_text}
    object user_login(Request r)
    {
        if (B(State["maintenance"])) return new { maintenance_flag = true, maintenance_text = State["maintenance_text"] };
        var a = AccountBy("id", r["id"]);
        if (a == null || a["token"]?.ToString() != r["token"]) throw new ApiError(401);
        SessionAccount = r["id"];
        return null;
    }

    // {terminal, app_ver} -> {app_apdate_flag, user_id}; makes the user on first login, counts daily logins and puts
    // the day's login bonus into the present box.
    object userdata_registuser(Request r)
    {
        var a = AccountBy("id", SessionAccount) ?? throw new ApiError(401);
        if (Version.TryParse(r["app_ver"], out var have) && Version.TryParse(State["app_ver"]?.ToString(), out var need) && have < need)
            return new { app_apdate_flag = true };
        var users = State["users"].AsObject();
        var id = a["user_id"]?.ToString();
        if (id == null)
        {
            a["user_id"] = id = (users.Count + 1).ToString();
            users[id] = State["new_user"].DeepClone();
        }
        var u = users[id].AsObject(); var d = u["user_data"].AsObject();
        string today = Clock().ToString("yyyy-MM-dd"), last = u["last_login"]?.ToString();
        d["loginbonus_flag"] = last == today ? 0 : 1;
        if (last != today)
        {
            d["total_login"] = I(d["total_login"]) + 1;
            d["chain_login"] = last == Clock().AddDays(-1).ToString("yyyy-MM-dd") ? I(d["chain_login"]) + 1 : 1;
            // The reward LoginBonusController shows for chain_login: day n's loginbonus_master row, past the table's end its tenth.
            var bonus = Master("loginbonus_master"); int day = I(d["chain_login"]); var presents = Items(u, "presents");
            if (bonus.ElementAtOrDefault(day > bonus.Length ? 9 : day - 1) is { } b)
                presents.Add(new JsonObject { ["id"] = presents.Select(p => I(p["id"])).DefaultIfEmpty(0).Max() + 1, ["category"] = int.Parse(b[2]), ["item_id"] = int.Parse(b[3]), ["num"] = int.Parse(b[4]), ["text"] = "ログインボーナス" + b[1] + "の報酬です。", ["code"] = "" });
        }
        u["last_login"] = today;
        return new { app_apdate_flag = false, user_id = id };
    }

    // {user_id} -> {user_data:[row], event/ranking/half-stamina flags, owned evolve/interior/item/net lists}
    object userdata_userdata(Request r)
    {
        var u = User(r);
        return new
        {
            user_data = new[] { UserRow(r["user_id"], u) },
            event_mission_flag = State["event_mission_flag"], ranking_flag_data = State["ranking_flag_data"], half_stamina_flag = State["half_stamina_flag"],
            evolve_list_data = u["evolve_list_data"], interior_list_data = u["interior_list_data"], item_list_data = u["item_list_data"], net_list_data = u["net_list_data"],
        };
    }

    /// <summary>user_data[0]: the stored row plus user_id and recover_time ("mm:ss" to the next stamina
    /// point); stamina recovers one point per 3 minutes up to growth_master's max_stamina for the rank.
    /// A handler that spends stamina calls this first (to settle recovery), then lowers now_stamina.</summary>
    internal JsonObject UserRow(string id, JsonObject u)
    {
        var d = u["user_data"].AsObject();
        long now = Clock().Ticks / TimeSpan.TicksPerSecond, at = u["stamina_at"] == null ? now : long.Parse(u["stamina_at"].ToString());
        int max = I(Master("growth_master").FirstOrDefault(g => g[1] == I(d["rank"]).ToString())?[5]), st = I(d["now_stamina"]);
        if (st < max) { long n = Math.Min(max - st, (now - at) / 180); st += (int)n; at += n * 180; }
        if (st >= max) at = now;
        d["now_stamina"] = st; u["stamina_at"] = at;
        long left = st >= max ? 0 : 180 - (now - at);
        var row = d.DeepClone().AsObject();
        row["user_id"] = id;
        row["recover_time"] = $"{left / 60:00}:{left % 60:00}";
        return row;
    }

    // {user_id, name} -> {name_result:true} or {name_result:false, error_str}
    object userdata_usernamechange(Request r)
    {
        var u = User(r); var name = r["name"] ?? ""; int max = I(State["name_max_length"]);
        if (name.Trim().Length == 0) return new { name_result = false, error_str = "名前を入力してください。" };
        if (new StringInfo(name).LengthInTextElements > max) return new { name_result = false, error_str = $"名前は{max}文字以内で入力してください。" };
        u["user_data"]["name"] = name;
        return new { name_result = true };
    }

    object userdata_apologydistribution(Request r) { User(r); return null; }

    // {user_id} -> {tutorial}
    object userdata_tutorial(Request r) => new { tutorial = I(User(r)["tutorial"]) };

    // {user_id, tutorial} -> {}
    object userdata_tutorialflag(Request r) { User(r)["tutorial"] = I(r["tutorial"]); return null; }

    // (no fields) -> {article_data:[{title, category, body, new_flg, update_date, button_url, button_text}]}
    object etc_sendarticle(Request r) => new { article_data = State["articles"] };
}
