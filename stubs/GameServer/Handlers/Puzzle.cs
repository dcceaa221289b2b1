// Game-server stand-in: the puzzle mini-game (items, orbs and their five slots, a round's orbs, results and
// orb exp, the mini-game shop, the puzzle ranking and its border rewards), the game ranking tabs and the
// picture book's floor moves. A user (users[id]) keeps "puzzle_items" [{item_id, num}], "orbs" [{orb_id, exp,
// level, plus}], "slate" [5 orb ids, -1 = empty], "month_hiscore", "total_hiscore", "e_point" (event points
// from puzzle results), "border_rewards" [Border_Reward ids granted]; tickets are the shop area's "tickets".
// Masters: Puzzle_OrbMaster (id, name, baseScore, rare, element, graphics, orb_owner), Puzzle_OrbGrowthList
// (id, level, then required_exp and table for N, R, SR, UR), Puzzle_ItemMaster, Border_Reward.
using System.Text.Json.Nodes;

namespace GameServer;

public partial class Server
{
    static readonly string[] Rares = ["N", "R", "SR", "UR"];
    string[] OrbRow(int id) => Master("Puzzle_OrbMaster").First(m => m[0] == id.ToString());
    static JsonNode Held(JsonObject u, string list, string key, int id) => (u[list] ??= new JsonArray()).AsArray().FirstOrDefault(x => I(x[key]) == id);
    static int[] Slate(JsonObject u) => u["slate"].AsArray().Select(I).ToArray();
    /// <summary>An owned orb's score: the master's base score plus 10 per plus.</summary>
    int OrbScore(JsonNode o) => int.Parse(OrbRow(I(o["orb_id"]))[2]) + I(o["plus"]) * 10;
    /// <summary>Event points: the puzzle results' plus the capture game's.</summary>
    static int EventPt(JsonObject u) => I(u["e_point"]) + I(u["eranking_pt"]);
    /// <summary>The user of the session (the ranking calls send no user_id).</summary>
    JsonObject SessionUser() => State["users"]?[AccountBy("id", SessionAccount)?["user_id"]?.ToString() ?? ""]?.AsObject() ?? throw new ApiError(401);

    // {user_id} -> {UserItemList:[{item_id, num}], UserTicketList:[{ticket_id, num}]}
    object puzzle_variousitemlist(Request r)
    {
        var u = User(r);
        return new { UserItemList = u["puzzle_items"], UserTicketList = u["tickets"] ?? new JsonArray() };
    }

    // {user_id} -> {Element_0_OrbArray .. Element_5_OrbArray: [{orb_id, score, plus_score, level, plus, exp, set_flg}]}
    object puzzle_orblist(Request r)
    {
        var u = User(r); var slate = Slate(u);
        var lists = Enumerable.Range(0, 6).ToDictionary(e => $"Element_{e}_OrbArray", _ => new List<object>());
        foreach (var o in u["orbs"].AsArray())
        {
            int id = I(o["orb_id"]), plus = I(o["plus"]);
            var m = OrbRow(id);
            lists[$"Element_{m[4]}_OrbArray"].Add(new { orb_id = id, score = int.Parse(m[2]), plus_score = plus * 10, level = I(o["level"]), plus, exp = I(o["exp"]), set_flg = slate.Contains(id) ? 1 : 0 });
        }
        return lists;
    }

    // {user_id} -> {SlateList:[5 x {orb_id}]}
    object puzzle_orborganization(Request r) => new { SlateList = Slate(User(r)).Select(id => new { orb_id = id }) };

    // {user_id, orb_array:[5 x {orb_id}]} -> {code}: 0 saved, 100+slot an empty slot, 105 an orb not owned.
    object puzzle_orborganizationupdate(Request r)
    {
        var u = User(r);
        var ids = r.Json("orb_array").AsArray().Select(o => I(o["orb_id"])).ToArray();
        for (int i = 0; i < 5; i++)
        {
            if (ids[i] == -1) return new { code = 100 + i };
            if (Held(u, "orbs", "orb_id", ids[i]) == null) return new { code = 105 };
        }
        u["slate"] = new JsonArray(ids.Select(id => (JsonNode)id).ToArray());
        return new { code = 0 };
    }

    // {user_id, item_id1, item_id2 (-1 = none), type 0 stamina|1 gold} -> {items:[5 x {orb_id (colour), score}],
    // orb_files:[5 x {file_name}], item_files:[{file_name}: the mop, then the picked items held]}; spends the play cost
    // (a round the user can't pay for is refused, 400) and the held items.
    object puzzle_maingame(Request r)
    {
        var u = User(r); UserRow(r["user_id"], u);
        var d = u["user_data"];
        if (r["type"] == "1" ? I(d["money"]) < 5000 : I(d["now_stamina"]) < 7) throw new ApiError(400);
        if (r["type"] == "1") d["money"] = I(d["money"]) - 5000; else d["now_stamina"] = I(d["now_stamina"]) - 7;
        var files = new List<object> { new { file_name = "puzzle_item_mop" } };
        foreach (var held in new[] { FormInt(r, "item_id1"), FormInt(r, "item_id2") }.Select(id => Held(u, "puzzle_items", "item_id", id)).Where(h => I(h?["num"]) > 0))
        {
            held["num"] = I(held["num"]) - 1;
            files.Add(new { file_name = Master("Puzzle_ItemMaster").First(m => m[0] == held["item_id"].ToString())[4] });
        }
        var orbs = Slate(u).Select(id => id < 0 ? null : Held(u, "orbs", "orb_id", id)).ToArray();
        return new
        {
            items = orbs.Select((o, i) => new { orb_id = i, score = o == null ? 100 : OrbScore(o) }),
            orb_files = orbs.Select((o, i) => new { file_name = o == null ? $"puzzle_0{i}_D" : OrbRow(I(o["orb_id"]))[5] }),
            item_files = files,
        };
    }

    // {user_id, score, combo} -> {rewardOrblist:[{orb_id, growth_id (rarity 1..4), level (before), oldexp, totalexp}],
    // score_flag (a new best), e_point (earned; score/100 while the event runs), month_hiscore, total_hiscore}.
    // Each slotted orb gains score/100 exp; it levels up while exp - table > required_exp of its level.
    object puzzle_results(Request r)
    {
        var u = User(r); long score = long.Parse(r["score"] ?? "0");
        bool best = score > I(u["total_hiscore"]);
        u["month_hiscore"] = Math.Max(score, I(u["month_hiscore"]));
        u["total_hiscore"] = Math.Max(score, I(u["total_hiscore"]));
        int ept = B(State["puzzle_event"]?["event_flag"]) ? (int)(score / 100) : 0;
        u["e_point"] = I(u["e_point"]) + ept;
        var growth = Master("Puzzle_OrbGrowthList");
        var rewards = new List<object>();
        foreach (var id in Slate(u).Where(id => id >= 0))
        {
            var o = Held(u, "orbs", "orb_id", id);
            int rare = Array.IndexOf(Rares, OrbRow(id)[3]), level = I(o["level"]), old = I(o["exp"]), exp = old + (int)(score / 100);
            int lv = level;
            while (lv < growth.Length && exp - int.Parse(growth[lv - 1][3 + rare * 2]) > int.Parse(growth[lv - 1][2 + rare * 2])) lv++;
            o["exp"] = exp; o["level"] = lv;
            rewards.Add(new { orb_id = id, growth_id = rare + 1, level, oldexp = old, totalexp = exp });
        }
        return new { rewardOrblist = rewards, score_flag = best, e_point = ept, month_hiscore = u["month_hiscore"], total_hiscore = u["total_hiscore"] };
    }

    object puzzle_userdatacheck(Request r) { User(r); return null; }

    // {user_id} -> {RankingArray:[{rank, name, score}], Rank (-1 = none), Score (month best), e_point, event_flag, start_date, end_date}
    object puzzle_ranking(Request r)
    {
        var u = User(r); var ev = State["puzzle_event"];
        var rows = State["puzzle_players"].AsArray().Select(p => (name: p["name"].ToString(), score: I(p["score"]), me: false))
            .Concat(State["users"].AsObject().Where(x => I(x.Value["month_hiscore"]) > 0)
                .Select(x => (name: x.Value["user_data"]["name"].ToString(), score: I(x.Value["month_hiscore"]), me: x.Key == r["user_id"])))
            .OrderByDescending(x => x.score).ToList();
        int rank = rows.FindIndex(x => x.me);
        return new
        {
            RankingArray = rows.Select((x, i) => new { rank = i + 1, x.name, x.score }),
            Rank = rank < 0 ? -1 : rank + 1, Score = I(u["month_hiscore"]), e_point = EventPt(u),
            event_flag = ev["event_flag"], start_date = ev["start_date"], end_date = ev["end_date"],
        };
    }

    // {user_id} -> {next_pt (the next border or "-"), result (a border newly reached)}; reached rewards go to the
    // present box (the home area's "presents").
    object border_achievementreward(Request r)
    {
        var u = User(r); int pt = EventPt(u);
        var got = (u["border_rewards"] ??= new JsonArray()).AsArray();
        var rows = Master("Border_Reward");
        var reached = rows.Where(b => int.Parse(b[4]) <= pt && !got.Any(g => g.ToString() == b[0])).ToList();
        var box = (u["presents"] ??= new JsonArray()).AsArray();
        foreach (var b in reached)
        {
            got.Add(int.Parse(b[0]));
            box.Add(new JsonObject { ["id"] = box.Select(p => I(p["id"])).DefaultIfEmpty(0).Max() + 1, ["category"] = int.Parse(b[1]), ["item_id"] = int.Parse(b[2]),
                ["num"] = int.Parse(b[3]), ["text"] = $"{b[4]}pt達成報酬です。", ["code"] = "" });
        }
        var next = rows.Select(b => int.Parse(b[4])).Where(p => p > pt).DefaultIfEmpty(-1).Min();
        return new { next_pt = next < 0 ? "-" : (object)next, result = reached.Count > 0 };
    }

    // (no fields) -> {shop_item, shop_ticket: [{id, category 0 item|1 ticket, item_id|ticket_id, name, price, buy_type 0 gold|1 girly, ...}]}
    object puzzle_shopdata(Request r) => State["puzzle_shop"];

    // {user_id, shop_id, num} -> {purchase_result, purchase_str}; girly is spent free first, then paid.
    object puzzle_shoppurchaseprocess(Request r)
    {
        var u = User(r); var d = u["user_data"]; int num = FormInt(r, "num");
        var row = State["puzzle_shop"]["shop_item"].AsArray().Concat(State["puzzle_shop"]["shop_ticket"].AsArray()).First(x => x["id"].ToString() == r["shop_id"]);
        int cost = I(row["price"]) * num;
        bool girly = I(row["buy_type"]) == 1;
        int free = I(d["free_girly"]), have = girly ? free + I(d["toll_girly"]) : I(d["money"]);
        if (cost > have) return new { purchase_result = false, purchase_str = girly ? "ガーリーが不足しています。" : "ゴールドが不足しています。" };
        if (!girly) d["money"] = have - cost;
        else { d["free_girly"] = Math.Max(0, free - cost); d["toll_girly"] = I(d["toll_girly"]) - Math.Max(0, cost - free); }
        bool ticket = I(row["category"]) == 1;
        string list = ticket ? "tickets" : "puzzle_items", key = ticket ? "ticket_id" : "item_id";
        var held = Held(u, list, key, I(row[key]));
        if (held == null) u[list].AsArray().Add(new JsonObject { [key] = I(row[key]), ["num"] = num });
        else held["num"] = I(held["num"]) + num;
        return new { purchase_result = true };
    }

    // {type 0 current|1 history} / {} (event) -> {pt, start_date, end_date, flag, text, ranking_data:[{rank, user_name, count, level}]}:
    // State["game_ranking"][tab] (rows: how many other hunters), ranked with the users' ranking_pt / eranking_pt.
    object GameRanking(string tab, Func<JsonObject, int> pt)
    {
        var t = State["game_ranking"][tab];
        var me = SessionUser();
        var rows = Enumerable.Range(1, I(t["rows"])).Select(n => (name: "ハンター" + n, count: I(t["top"]) - n * 37, level: 40 - n))
            .Concat(State["users"].AsObject().Select(x => x.Value.AsObject()).Where(x => pt(x) > 0)
                .Select(x => (name: x["user_data"]["name"].ToString(), count: pt(x), level: I(x["user_data"]["rank"]))))
            .OrderByDescending(x => x.count).Select((x, i) => new { rank = i + 1, user_name = x.name, x.count, x.level });
        return new { pt = pt(me), start_date = t["start_date"], end_date = t["end_date"], flag = t["flag"], text = t["text"], ranking_data = rows };
    }
    object ranking_rankingdata(Request r) => r["type"] == "1" ? GameRanking("history", _ => 0) : GameRanking("current", u => I(u["ranking_pt"]));
    object ranking_eventrankingdata(Request r) => GameRanking("event", EventPt);

    // {user_id, oyaji_id, hierarchy (floor, -1 = off the floors)} -> {}: an owned oyaji (the home area's oyaji_list_data) moves.
    object arrange_outoyaji(Request r)
    {
        var o = Held(User(r), "oyaji_list_data", "oyaji_id", FormInt(r, "oyaji_id")) ?? throw new ApiError(400);
        o["hierarchy"] = FormInt(r, "hierarchy");
        return null;
    }
}
