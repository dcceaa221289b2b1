// Game-server stand-in: the Shop (catalogue, real-money girly reservations and receipts) and the gacha.
// State["shop"]: {shop_girly, shop_gold, shop_item}: [{id, name, price, lineup_type, item_id, buyitemtype, swap_id, ...}].
// Girly products: girly_shop_master (id, name, terminal, product_id, price, count, event_flag, sale_flag, start, end, graphics).
// State["girly_tmp"]: open reservations [{buy_tmpid, product_id, user_id, buydate}]; State["girly_orders"]: credited order ids.
// A user's gacha tickets: users[id]["tickets"] = [{ticket_id, num}].
using System.Text.Json.Nodes;

namespace GameServer;

public partial class Server
{
    // {user_id} -> {shop_girly, shop_gold, shop_item}
    object shop_shopdata(Request r) { User(r); return State["shop"]; }

    string[][] GirlyProducts(string terminal)
        => Master("girly_shop_master").Where(p => (terminal == null || p[2] == terminal) && string.CompareOrdinal(p[8], Clock().ToString("yyyy-MM-dd HH:mm:ss")) <= 0 && string.CompareOrdinal(Clock().ToString("yyyy-MM-dd HH:mm:ss"), p[9]) <= 0).ToArray();

    // {terminal} -> {girly_data:[{id, product_id, count, price, name, event_flag, sale_flag}]}
    object shop_girlyproductlist(Request r) => new
    {
        girly_data = GirlyProducts(r["terminal"]).Select(p => new { id = int.Parse(p[0]), product_id = p[3], count = int.Parse(p[5]), price = int.Parse(p[4]), name = p[1], event_flag = int.Parse(p[6]), sale_flag = int.Parse(p[7]) }),
    };

    JsonArray Reservations => (State["girly_tmp"] ??= new JsonArray()).AsArray();

    // {terminal, user_id[, product_id]} -> {buygirlytmp_result:0, buygirlytmp_info:[the user's open reservations]};
    // with a product_id a new reservation is made first (result 1 for a product the store does not sell).
    object shop_buygirlytmp(Request r)
    {
        User(r);
        if (r["product_id"] is string product)
        {
            if (GirlyProducts(r["terminal"]).All(p => p[3] != product)) return new { buygirlytmp_result = 1 };
            int id = Reservations.Select(t => I(t["buy_tmpid"])).DefaultIfEmpty(1000).Max() + 1;
            Reservations.Add(new JsonObject { ["buy_tmpid"] = id, ["product_id"] = product, ["user_id"] = r["user_id"], ["buydate"] = Clock().ToString("yyyy-MM-dd HH:mm:ss") });
        }
        return new { buygirlytmp_result = 0, buygirlytmp_info = Reservations.Where(t => t["user_id"].ToString() == r["user_id"]).Select(t => t.DeepClone()) };
    }

    // {buy_tmpid} -> {} (the reservation is dropped)
    object shop_buygirlytmpcancel(Request r)
    {
        foreach (var t in Reservations.Where(t => I(t["buy_tmpid"]) == I(r["buy_tmpid"])).ToArray()) Reservations.Remove(t);
        return null;
    }

    // {terminal, app_ver, receipt_data:{orderId, productId, ...}, buy_tmpid} -> {buygirly_result}: 0 credited (the reserved
    // product's count to toll_girly), 61 order already credited, 51 no such reservation, 21 receipt for another product.
    object shop_buygirly(Request r)
    {
        var t = Reservations.FirstOrDefault(t => I(t["buy_tmpid"]) == I(r["buy_tmpid"]));
        var receipt = r.Json("receipt_data");
        var orders = (State["girly_orders"] ??= new JsonArray()).AsArray();
        string order = receipt?["orderId"]?.ToString();
        if (orders.Any(o => o.ToString() == order)) return new { buygirly_result = 61 };
        if (t == null) return new { buygirly_result = 51 };
        if (receipt?["productId"]?.ToString() != t["product_id"].ToString()) return new { buygirly_result = 21 };
        var d = State["users"][t["user_id"].ToString()]["user_data"];
        d["toll_girly"] = I(d["toll_girly"]) + int.Parse(GirlyProducts(null).First(p => p[3] == t["product_id"].ToString())[5]);
        orders.Add(order);
        Reservations.Remove(t);
        return new { buygirly_result = 0 };
    }

    // {user_id, ticket_id} -> {top_rare, GachaArray:[{category 0 item|1 orb, id, num, plus, rare, element}]} or {code}:
    // 100 no ticket of that kind, 101 too few. Ticket 11 costs 3 and draws 11, the others cost 1 and draw 1.
    // What is drawn goes to the user's puzzle_items / orbs (an orb already held gains a plus).
    object puzzle_gacha(Request r)
    {
        var u = User(r);
        int kind = I(r["ticket_id"]), cost = kind == 11 ? 3 : 1;
        var held = (u["tickets"] as JsonArray)?.FirstOrDefault(t => I(t["ticket_id"]) == kind);
        if (held == null || I(held["num"]) <= 0) return new { code = 100 };
        if (I(held["num"]) < cost) return new { code = 101 };
        held["num"] = I(held["num"]) - cost;
        string[][] orbs = Master("Puzzle_OrbMaster"), items = Master("Puzzle_ItemMaster");
        var got = Enumerable.Range(0, kind == 11 ? 11 : 1).Select(_ =>
        {
            int n = Random.Shared.Next(orbs.Length + items.Length);
            bool orb = n < orbs.Length;
            var m = orb ? orbs[n] : items[n - orbs.Length];
            var list = (u[orb ? "orbs" : "puzzle_items"] ??= new JsonArray()).AsArray();
            var have = list.FirstOrDefault(x => x[orb ? "orb_id" : "item_id"].ToString() == m[0]);
            if (!orb && have != null) have["num"] = I(have["num"]) + 1;
            else if (have != null) have["plus"] = I(have["plus"]) + 1;
            else list.Add(orb ? new JsonObject { ["orb_id"] = int.Parse(m[0]), ["exp"] = 0, ["level"] = 1, ["plus"] = 0 } : new JsonObject { ["item_id"] = int.Parse(m[0]), ["num"] = 1 });
            return new { category = orb ? 1 : 0, id = int.Parse(m[0]), num = 1, plus = orb ? I(have?["plus"]) : 0, rare = orb ? Array.IndexOf(Rares, m[3]) : 0, element = orb ? int.Parse(m[4]) : 0 };
        }).ToArray();
        return new { top_rare = got.Max(g => g.rare), GachaArray = got };
    }
}
