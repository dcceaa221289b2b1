// Game-server stand-in: Home (mansion floors and interiors, the oyaji on them and their favourite items),
// shop purchases, the present box, the reward ad and the event sign-up. A user (users[id]) keeps "home_data"
// {hierarchy (unlocked floors), floor1..floor12 (interior ids)}, "oyaji_list_data" [{oyaji_id, new_flag,
// hierarchy (floor, -1 or missing = not placed), favorite1_flag..favorite5_flag}], "presents" [{id, category,
// item_id, num, text, code}], "event_entry". Masters: oyaji_master (favoriteId1..5, afterOyajiId), growth_master.
using System.Text.Json.Nodes;

namespace GameServer;

public partial class Server
{
    static JsonArray Items(JsonObject u, string key) => (u[key] ??= new JsonArray()).AsArray();

    /// <summary>Where a present category (or a shop lineup's) lands: list, id key, count key (null: held once).</summary>
    static readonly Dictionary<int, (string list, string key, string num)> Holdings = new()
    {
        [2] = ("item_list_data", "item_id", "item_num"), [3] = ("evolve_list_data", "item_id", "item_num"),
        [4] = ("interior_list_data", "item_id", "item_num"), [5] = ("net_list_data", "item_id", "item_num"),
        [20] = ("puzzle_items", "item_id", "num"), [21] = ("tickets", "ticket_id", "num"),
        [22] = ("orbs", "orb_id", null), [30] = ("oyaji_list_data", "oyaji_id", null),
    };

    /// <summary>Gives n of a category's id (n &lt; 0 takes): gold and girly to user_data, the rest to its holding.</summary>
    static void Give(JsonObject u, int category, int id, int n)
    {
        var d = u["user_data"];
        if (category == 0) d["money"] = I(d["money"]) + n;
        else if (category == 1) d["free_girly"] = I(d["free_girly"]) + n;
        if (!Holdings.TryGetValue(category, out var h)) return;
        var row = Items(u, h.list).FirstOrDefault(x => I(x[h.key]) == id);
        if (row == null) Items(u, h.list).Add(row = h.num != null ? new JsonObject { [h.key] = id, [h.num] = 0 }
            : category == 22 ? new JsonObject { [h.key] = id, ["exp"] = 0, ["level"] = 1, ["plus"] = 0 } : new JsonObject { [h.key] = id, ["new_flag"] = 1 });
        if (h.num != null) row[h.num] = Math.Max(0, I(row[h.num]) + n);
    }

    static int Owned(JsonObject u, int category, int id)
        => Items(u, Holdings[category].list).Where(x => I(x[Holdings[category].key]) == id).Sum(x => I(x[Holdings[category].num]));

    // {user_id} -> {home_data:[{hierarchy, floor1..floor12}], put_oyaji_data:[{oyaji_id, favorite1..5_flag, new_flag, hierarchy}]}
    object home_homedata(Request r)
    {
        var u = User(r);
        return new
        {
            home_data = new[] { u["home_data"] },
            put_oyaji_data = Items(u, "oyaji_list_data").Select(o =>
            {
                var p = new JsonObject { ["oyaji_id"] = I(o["oyaji_id"]), ["new_flag"] = I(o["new_flag"]), ["hierarchy"] = o["hierarchy"] == null ? -1 : I(o["hierarchy"]) };
                for (int i = 1; i <= 5; i++) p[$"favorite{i}_flag"] = I(o[$"favorite{i}_flag"]);
                return p;
            }),
        };
    }

    // {user_id, item_id, hierarchy (floor)} -> {}: an owned interior on an unlocked floor (400 otherwise).
    object home_homeinteriorchange(Request r)
    {
        var u = User(r); var home = u["home_data"]; int floor = I(r["hierarchy"]), item = I(r["item_id"]);
        if (floor < 1 || floor > I(home["hierarchy"]) || Owned(u, 4, item) <= 0) throw new ApiError(400);
        home["floor" + floor] = item;
        return null;
    }

    // {user_id, item_id (evolve item), oyaji_id} -> {evol_result, evol_code}: 102 item not held, 103 an evolved oyaji
    // (no favourites), 101 not a favourite (the item is spent), else 0: the first ungiven favourite slot of that item
    // is marked; with all five marked the oyaji becomes its afterOyajiId (evol_result true).
    object arrange_itemgrant(Request r)
    {
        var u = User(r); int item = I(r["item_id"]), id = I(r["oyaji_id"]);
        var o = Items(u, "oyaji_list_data").FirstOrDefault(x => I(x["oyaji_id"]) == id) ?? throw new ApiError(400);
        var m = Master("oyaji_master").First(x => x[0] == id.ToString());
        var fav = m[4..9].Select(int.Parse).ToArray();
        if (Owned(u, 3, item) <= 0) return new { evol_result = false, evol_code = 102 };
        if (fav.All(f => f < 0)) return new { evol_result = false, evol_code = 103 };
        Give(u, 3, item, -1);
        if (!fav.Contains(item)) return new { evol_result = false, evol_code = 101 };
        int slot = Enumerable.Range(1, 5).FirstOrDefault(i => fav[i - 1] == item && I(o[$"favorite{i}_flag"]) == 0);
        if (slot > 0) o[$"favorite{slot}_flag"] = 1;
        bool evolve = int.Parse(m[22]) >= 0 && Enumerable.Range(1, 5).All(i => I(o[$"favorite{i}_flag"]) == 1);
        if (evolve)
        {
            o["oyaji_id"] = int.Parse(m[22]); o["new_flag"] = 1;
            for (int i = 1; i <= 5; i++) o[$"favorite{i}_flag"] = 0;
        }
        return new { evol_result = evolve, evol_code = 0 };
    }

    // {user_id, shop_id, num} -> {buy_result} or {buy_result:false, buy_str}. shop_id 100 extends the mansion by a floor,
    // 200 (a capture retry) only pays, 300 refills stamina (special_shop prices); others are State["shop"] rows:
    // paid in gold, girly (free first) or swap_id items (buyitemtype 0/1/2), lineup_type 0-3 = evolve/item/net/interior.
    object shop_buydata(Request r)
    {
        var u = User(r); UserRow(r["user_id"], u);
        var d = u["user_data"]; var home = u["home_data"]; int id = I(r["shop_id"]), num = Math.Max(1, I(r["num"]));
        var special = State["special_shop"]?[id.ToString()];
        var item = special ?? State["shop"]?.AsObject().SelectMany(t => t.Value.AsArray()).FirstOrDefault(s => I(s["id"]) == id) ?? throw new ApiError(400);
        int price = I(item["price"]) * num, category = special != null ? -1 : new[] { 3, 2, 5, 4 }[I(item["lineup_type"])];
        if (id == 100 && I(home["hierarchy"]) >= 12) return new { buy_result = false, buy_str = "増築可能上限に達しています" };
        if (category == 4 && Owned(u, 4, I(item["item_id"])) > 0) return new { buy_result = false, buy_str = "既に所持しています。" };
        int free = I(d["free_girly"]), toll = I(d["toll_girly"]);
        switch (I(item["buyitemtype"]))
        {
            case 0 when I(d["money"]) < price: return new { buy_result = false, buy_str = "ゴールドが不足しています。" };
            case 0: d["money"] = I(d["money"]) - price; break;
            case 1 when free + toll < price: return new { buy_result = false, buy_str = "ガーリーが不足しています。" };
            case 1: d["free_girly"] = Math.Max(0, free - price); d["toll_girly"] = toll - Math.Max(0, price - free); break;
            default:
                if (Owned(u, category, I(item["swap_id"])) < price) return new { buy_result = false, buy_str = "交換するアイテムが不足しています。" };
                Give(u, category, I(item["swap_id"]), -price); break;
        }
        if (id == 100) home["hierarchy"] = I(home["hierarchy"]) + 1;
        if (id == 300) d["now_stamina"] = int.Parse(Master("growth_master").First(g => g[1] == I(d["rank"]).ToString())[5]);
        if (category >= 0) Give(u, category, I(item["item_id"]), num);
        return new { buy_result = true };
    }

    // {user_id} -> {present_list:[{id, category, item_id, num, text, code}]}
    object present_presentlist(Request r) => new { present_list = Items(User(r), "presents") };

    // {user_id, id} -> {}: the present is given and leaves the box (400 if it is not there).
    object present_presentflag(Request r)
    {
        var u = User(r);
        var p = Items(u, "presents").FirstOrDefault(x => I(x["id"]) == I(r["id"])) ?? throw new ApiError(400);
        Give(u, I(p["category"]), I(p["item_id"]), I(p["num"]));
        Items(u, "presents").Remove(p);
        return null;
    }

    // {user_id} -> {get, presentArray:[{category 0 gold|1 girly|2 item|3 ticket|4 orb, num}]}: every present but the
    // messages, links and receptions (categories 7-9) is given.
    object present_presentallget(Request r)
    {
        var u = User(r);
        var got = Items(u, "presents").Where(p => I(p["category"]) is < 7 or > 9).ToArray();
        foreach (var p in got) { Give(u, I(p["category"]), I(p["item_id"]), I(p["num"])); Items(u, "presents").Remove(p); }
        return new
        {
            get = got.Length,
            presentArray = got.GroupBy(p => I(p["category"]) switch { 0 => 0, 1 => 1, 21 => 3, 22 => 4, _ => 2 }).OrderBy(g => g.Key)
                .Select(g => new { category = g.Key, num = g.Sum(p => I(p["num"])) }),
        };
    }

    // {user_id} -> {}: a watched reward ad puts State["ad_reward"] into the present box.
    object etc_adsreward(Request r)
    {
        var presents = Items(User(r), "presents"); var p = State["ad_reward"].DeepClone().AsObject();
        p["id"] = presents.Select(x => I(x["id"])).DefaultIfEmpty(0).Max() + 1;
        presents.Add(p);
        return null;
    }

    // {user_id} -> {regist_str}: the user's entry to the event ranking.
    object etc_registeventranking(Request r)
    {
        var u = User(r);
        if (B(u["event_entry"])) return new { regist_str = "既にエントリー済みです。" };
        u["event_entry"] = true;
        return new { regist_str = "イベントランキングにエントリーしました！" };
    }
}
