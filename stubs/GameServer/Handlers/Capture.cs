// Game-server stand-in: the capture game (mission and map lists, deck, stage data and stamina, results and
// mission rewards). A user (users[id]) keeps: "missions" / "event_missions" {mission id: {new_flag, clear_flag}}
// (a listed mission is unlocked; clearing one unlocks mission_master's open ids), "deck" {oyaji1..3, item_id,
// net_skin}, "book" [oyaji ids ever caught], "ranking_pt", "eranking_pt"; catches and rewards go to Home's holdings
// and present box (Give, "presents"). Masters: mission_master, EventMissionMaster, oyaji/mob/object_master (exp,
// money), growth_master (deck cost, nets, exp per rank).
using System.Text.Json.Nodes;

namespace GameServer;

public partial class Server
{
    string[] MissionRow(string id, bool isEvent) => Master(isEvent ? "EventMissionMaster" : "mission_master").FirstOrDefault(m => m[0] == id) ?? throw new ApiError(400);
    JsonObject Missions(JsonObject u, bool isEvent) => (u[isEvent ? "event_missions" : "missions"] ??= new JsonObject()).AsObject();
    string[] Growth(JsonObject u) => Master("growth_master").First(g => g[1] == I(u["user_data"]["rank"]).ToString());

    // {user_id, adv_flag, map_id} -> {half_flag, half_date, missiondata:[{mission_id, new_flag, clear_flag}]}: the unlocked missions of that kind.
    object mission_newmissiondata(Request r)
    {
        var u = User(r); var adv = r["adv_flag"] ?? "0";
        return new
        {
            half_flag = I(State["half_stamina_flag"]), half_date = State["half_date"],
            missiondata = Missions(u, false).Where(m => MissionRow(m.Key, false)[9] == adv)
                .Select(m => new { mission_id = int.Parse(m.Key), new_flag = I(m.Value["new_flag"]), clear_flag = I(m.Value["clear_flag"]) }),
        };
    }

    // {user_id} -> {end_date, missiondata:[...]} of the event missions.
    object mission_eventmissiondata(Request r) => new
    {
        end_date = State["event_end_date"],
        missiondata = Missions(User(r), true).Select(m => new { mission_id = int.Parse(m.Key), new_flag = I(m.Value["new_flag"]), clear_flag = I(m.Value["clear_flag"]) }),
    };

    // {user_id, mission_id, deck_flag} -> {deck_data:[{oyaji1..3, item_id (-1 when none is held), net_skin, cost (limit of the rank), net_num}]}
    object deck_deckdata(Request r)
    {
        var u = User(r); var g = Growth(u);
        var deck = u["deck"].DeepClone().AsObject();
        if (Owned(u, 2, I(deck["item_id"])) <= 0) deck["item_id"] = -1;
        deck["cost"] = int.Parse(g[2]); deck["net_num"] = int.Parse(g[4]);
        return new { deck_data = new[] { deck } };
    }

    // {user_id, cost, net_num, oyaji1..3, item_id, net_skin} -> {}: a deck over the rank's cost is refused (400).
    object deck_deckupdate(Request r)
    {
        var u = User(r);
        if (FormInt(r, "cost") > int.Parse(Growth(u)[2])) throw new ApiError(400);
        foreach (var k in new[] { "oyaji1", "oyaji2", "oyaji3", "item_id", "net_skin" }) u["deck"][k] = FormInt(r, k);
        return null;
    }

    // {user_id, oyaji:[{oyaji_id}]} -> {}: those oyaji of the mansion lose their new mark.
    object update_downnewflag(Request r)
    {
        var u = User(r);
        foreach (var o in r.Json("oyaji")?.AsArray() ?? [])
            foreach (var p in Items(u, "oyaji_list_data"))
                if (I(p["oyaji_id"]) == I(o["oyaji_id"])) p["new_flag"] = 0;
        return null;
    }

    // {user_id, mission_id} -> {maingame_result:0, oyaji_data:[{oyaji_id, get_flag}], mob_data:[{mob_id}], obj_data:[{obj_id}]}:
    // the mission's number of oyaji (its target first, as many times as the mission asks, then the oyaji that are not
    // evolved forms), every mob and object.
    object MainGameData(Request r, bool isEvent)
    {
        var u = User(r); var m = MissionRow(r["mission_id"], isEvent);
        int count = int.Parse(m[isEvent ? 12 : 10]), target = int.Parse(m[4]), value = int.Parse(m[5]);
        var ids = Master("oyaji_master").Where(o => o[4] != "-1").Select(o => int.Parse(o[0])).OrderBy(id => id != target)
            .SelectMany(id => Enumerable.Repeat(id, id == target ? value : 1)).ToList();
        var book = Items(u, "book").Select(I).ToList();
        return new
        {
            maingame_result = 0,
            oyaji_data = Enumerable.Range(0, count).Select(i => ids[i % ids.Count]).Select(id => new { oyaji_id = id, get_flag = book.Contains(id) }),
            mob_data = Master("mob_master").Select(o => new { mob_id = int.Parse(o[0]) }),
            obj_data = Master("object_master").Select(o => new { obj_id = int.Parse(o[0]) }),
        };
    }
    object main_maingamedata(Request r) => MainGameData(r, false);
    object main_eventmaingamedata(Request r) => MainGameData(r, true);

    // {user_id, mission_id} -> {}: the mission's stamina is spent (half during a half-stamina period).
    object Stamina(Request r, bool isEvent)
    {
        var u = User(r); var m = MissionRow(r["mission_id"], isEvent);
        UserRow(r["user_id"], u);
        int cost = int.Parse(m[I(State["half_stamina_flag"]) == 1 ? (isEvent ? 7 : 26) : (isEvent ? 6 : 3)]);
        u["user_data"]["now_stamina"] = Math.Max(0, I(u["user_data"]["now_stamina"]) - cost);
        return null;
    }
    object main_maingamestamina(Request r) => Stamina(r, false);
    object main_eventmaingamestamina(Request r) => Stamina(r, true);

    // {user_id, mission_id, exp, oyaji_info:[{oyaji_id, oyaji_num}], mob_info:[{mob_id, mob_num}], obj_info:[{obj_id, obj_num}], item_id}
    // -> {complete_result:0, get_exp, get_money, old_rank, new_rank, total_exp, total_money, ranking_pt, eranking_pt, reward:[{category, item_id}]}.
    // Money is the catches' and objects' master money; every broken object drops the evolve item of its id (category 0);
    // ranking points are the caught oyaji's rarity; the used item is spent; caught oyaji go into the mansion, and one
    // caught for the first time ("book"; the mission's target first) is what the mission reward announces.
    object Results(Request r, bool isEvent)
    {
        var u = User(r); var d = u["user_data"].AsObject(); var book = Items(u, "book"); int target = I(MissionRow(r["mission_id"], isEvent)[4]);
        int money = 0, points = 0; var reward = new JsonArray();
        foreach (var (table, key) in new[] { ("oyaji_master", "oyaji"), ("mob_master", "mob"), ("object_master", "obj") })
            foreach (var c in r.Json(key + "_info")?.AsArray() ?? [])
            {
                int id = I(c[key + "_id"]), n = I(c[key + "_num"]);
                var row = Master(table).First(x => x[0] == id.ToString());
                money += int.Parse(row[key == "oyaji" ? 19 : 5]) * n;
                if (key == "oyaji")
                {
                    points += int.Parse(row[3]) * n; Give(u, 30, id, 1);
                    if (!book.Any(b => I(b) == id)) { book.Add(id); if (u["new_oyaji"] == null || id == target) u["new_oyaji"] = id; }
                }
                for (int i = 0; key == "obj" && i < n; i++) { reward.Add(new JsonObject { ["category"] = 0, ["item_id"] = id }); Give(u, 3, id, 1); }
            }
        if (FormInt(r, "item_id") is var item and > 0) Give(u, 2, item, -1);
        int oldRank = I(d["rank"]), exp = I(d["total_exp"]) + FormInt(r, "exp");
        d["total_exp"] = exp; d["money"] = I(d["money"]) + money;
        d["rank"] = Master("growth_master").Where(g => exp >= int.Parse(g[3])).Max(g => int.Parse(g[1]));
        string pt = isEvent ? "eranking_pt" : "ranking_pt";
        u[pt] = I(u[pt]) + points;
        return new
        {
            complete_result = 0, get_exp = FormInt(r, "exp"), get_money = money, old_rank = oldRank, new_rank = d["rank"],
            total_exp = exp, total_money = d["money"], ranking_pt = isEvent ? 0 : points, eranking_pt = isEvent ? points : 0, reward,
        };
    }
    object result_results(Request r) => Results(r, false);
    object result_eventresults(Request r) => Results(r, true);

    // {user_id, mission_id} -> {GetOyajiFlag, GetOyajiID} (an oyaji caught for the first time in that stage): the mission is
    // cleared and unlocks the missions it opens; a first clear sends its rewards (mission_master's reward type = present
    // category, item id, number; EventMissionMaster's reward1/2 gold) to the present box.
    object MissionReward(Request r, bool isEvent)
    {
        var u = User(r); var list = Missions(u, isEvent); var id = r["mission_id"]; var m = MissionRow(id, isEvent);
        if (list[id] == null || I(list[id]["clear_flag"]) == 0)
        {
            var presents = Items(u, "presents");
            var rewards = isEvent ? new[] { (0, 0, int.Parse(m[15])), (0, 0, int.Parse(m[16])) }
                : new[] { (int.Parse(m[15]), int.Parse(m[16]), int.Parse(m[17])), (int.Parse(m[18]), int.Parse(m[19]), int.Parse(m[20])) };
            foreach (var (category, item, num) in rewards.Where(x => x.Item3 > 0))
                presents.Add(new JsonObject { ["id"] = presents.Select(p => I(p["id"])).DefaultIfEmpty(0).Max() + 1, ["category"] = category, ["item_id"] = item, ["num"] = num, ["text"] = "ミッションクリア報酬です。", ["code"] = "" });
        }
        list[id] = new JsonObject { ["new_flag"] = 0, ["clear_flag"] = 1 };
        foreach (var open in isEvent ? [] : new[] { m[7], m[8] }.Where(o => o != "0" && list[o] == null && Master("mission_master").Any(x => x[0] == o)))
            list[open] = new JsonObject { ["new_flag"] = 1, ["clear_flag"] = 0 };
        var got = u["new_oyaji"]; u.Remove("new_oyaji");
        return new { GetOyajiFlag = got != null, GetOyajiID = got == null ? -1 : I(got) };
    }
    object mission_newmissionreward(Request r) => MissionReward(r, false);
    object mission_eventmissionreward(Request r) => MissionReward(r, true);
}
