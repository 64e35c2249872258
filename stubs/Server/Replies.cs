// Stand-in for the game server's answers that follow what the request sent (its query and form):
// the data file of the path is the reply, filled in from the request.
// - A card handed out as new (a card record that appends, proc 2) keeps the idx its data file gives
//   unless the user (user/all_data.json) holds that idx or this run handed it out already; then it
//   takes the next idx above both. The card's other copies in the reply (a battle's earns) follow.
// - /tutorial?tid=N: the user record with the step sent (and the name and hero name, when sent);
//   the last step (the game's TutorialStep.Max) with a finished user's value, above 256. The
//   fortune teller's step sent again while the user is at it (the last step sent in this run, else
//   the user's) is the tutorial's draw: the reply also hands out data/tutorial/gacha.json's card.
// - /user/parties?pt=N: the user-deck record (type 20) of the forms posted (m, s, sm, ss and the
//   form's number), the form N the one in use.
// - /card/sell: the gold (item 10) the user holds plus the sale price (sellPrice) of the user's
//   cards sent (c).
// - /friend/release, /friend/accept: the user's friend count (as this run left it) one less, one more.
// - /card/compose: the deleted card record holds the materials sent (mt), each as the data file's.
// - /present/recv?p=...: a new card for each card present sent and the count held (the user's plus
//   this run's presents) of each item present's item; it and /present/list list the presents of
//   present/list.json not received in this run.
// - /casino/entry_hal: the stage sent; /casino/start_hal: the stage after it; /casino/end_hal: the
//   coins after the entry plus the deck's rate of the stage sent.
// - /teacher/acceptance: the accept and friend values sent. /user/birthday: the year and month sent.
// - /raid/give_up?bid=N removes the boss N, which /raid/list leaves out from then on in this run.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

public static class Replies
{
    // The step the game sends as its tutorial ends, and the value a finished user has for it.
    const int LastTutorialStep = 23;
    const int TutorialFinished = 999;
    // The fortune teller's step, whose own request is the tutorial's draw, and the last step sent.
    const int DrawTutorialStep = 19;
    public static int? TutorialStep;

    // The form fields of a party, the user-deck record's names for them and their slots.
    static readonly (string field, string name, int slots)[] PartySlots = { ("m", "mainForm", 4), ("s", "subForm", 2), ("sm", "supportersMain", 4), ("ss", "supportersSub", 2) };

    static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // The idx of the cards handed out as new in this server's run.
    public static readonly List<long> HandedOut = new List<long>();

    // The idx of the presents received and the boss_id of the raid bosses given up in this run.
    public static readonly List<long> Received = new List<long>();
    public static readonly List<long> GivenUp = new List<long>();

    // The user's friend count as this run's releases and accepts left it.
    public static int? Friends;

    public static string Answer(string name, string json, string query, string posted)
    {
        NameValueCollection sent = HttpUtility.ParseQueryString(query ?? string.Empty);
        sent.Add(HttpUtility.ParseQueryString(posted ?? string.Empty));
        JsonNode reply = JsonNode.Parse(json);
        List<JsonNode> body = (reply["body"] as JsonArray)?.ToList() ?? new List<JsonNode>();
        switch (name)
        {
            case "tutorial":
                int step = int.Parse(sent["tid"]);
                JsonNode user = body.First(r => (int)r["type"] == 0)["data"];
                user["tutorial"] = step == LastTutorialStep ? TutorialFinished : step;
                if (sent["name"] != null) user["name"] = sent["name"];
                if (sent["hero"] != null) user["heroName"] = sent["hero"];
                if (step == DrawTutorialStep && step == (TutorialStep ?? (int)UserRecord(0)["tutorial"]))
                {
                    JsonArray draw = (JsonArray)Data("tutorial/gacha")["body"];
                    foreach (JsonNode record in draw.ToList())
                    {
                        draw.Remove(record);
                        reply["body"].AsArray().Add(record);
                        body.Add(record);
                    }
                }
                TutorialStep = step;
                break;
            case "user/parties":
                JsonNode deck = body.First(r => (int)r["type"] == 20)["data"];
                deck["nowFormIdx"] = int.Parse(sent["pt"]);
                for (int i = 0; i < 10; i++)
                {
                    if (sent["m" + i] == null) continue;
                    foreach (var party in PartySlots)
                    {
                        long[] slots = Enumerable.Repeat(-1L, party.slots).ToArray();
                        string[] cards = sent.GetValues(party.field + i) ?? new string[0];
                        for (int j = 0; j < cards.Length; j++) slots[j] = long.Parse(cards[j]);
                        deck[party.name + i] = new JsonArray(slots.Select(s => (JsonNode)s).ToArray());
                    }
                }
                break;
            case "card/sell":
                string[] sold = sent.GetValues("c") ?? new string[0];
                int price = UserRecord(1).AsArray().Where(c => sold.Contains(c["idx"].ToString())).Sum(c => (int)c["sellPrice"]);
                body.First(r => (int)r["type"] == 2)["data"][0]["cnt"] = HeldItem(10) + price;
                return reply.ToJsonString(Options);
            case "friend/release":
            case "friend/accept":
                Friends = (Friends ?? (int)UserRecord(0)["friendCnt"]) + (name == "friend/release" ? -1 : 1);
                body.First(r => (int)r["type"] == 0)["data"]["friendCnt"] = Friends;
                return reply.ToJsonString(Options);
            case "card/compose":
                JsonArray deleted = (JsonArray)body.First(r => (int)r["type"] == 1 && (int?)r["proc"] == 3)["data"];
                JsonNode material = deleted[0];
                deleted.Clear();
                foreach (string mt in sent.GetValues("mt") ?? new string[0])
                {
                    JsonNode card = material.DeepClone();
                    card["idx"] = long.Parse(mt);
                    deleted.Add(card);
                }
                break;
            case "present/list":
            case "present/recv":
                string[] asked = sent.GetValues("p") ?? new string[0];
                JsonNode[] presents = Data("present/list")["body"][0]["data"].AsArray().ToArray();
                JsonNode[] got = presents.Where(p => asked.Contains(p["idx"].ToString()) && !Received.Contains((long)p["idx"])).ToArray();
                Received.AddRange(got.Select(p => (long)p["idx"]));
                JsonNode[] kept = presents.Where(p => !Received.Contains((long)p["idx"])).Select(p => p.DeepClone()).ToArray();
                body.First(r => (int)r["type"] == 13)["data"] = new JsonArray(kept);
                if (name == "present/list") return reply.ToJsonString(Options);
                JsonArray handed = body.First(r => (int)r["type"] == 1)["data"].AsArray();
                JsonNode template = handed[0];
                handed.Clear();
                foreach (JsonNode present in got.Where(p => (int)p["data"]["type"] == 0))
                {
                    JsonNode card = template.DeepClone();
                    card["idx"] = (long)template["idx"] + handed.Count;
                    card["id"] = (int)present["data"]["id"];
                    handed.Add(card);
                }
                JsonArray items = body.First(r => (int)r["type"] == 2)["data"].AsArray();
                items.Clear();
                foreach (int id in got.Where(p => (int)p["data"]["type"] == 4).Select(p => (int)p["data"]["id"]).Distinct())
                {
                    int received = presents.Where(p => Received.Contains((long)p["idx"]) && (int)p["data"]["type"] == 4 && (int)p["data"]["id"] == id).Sum(p => (int)p["data"]["val"]);
                    items.Add(new JsonObject { ["item_id"] = id, ["cnt"] = HeldItem(id) + received });
                }
                foreach (JsonNode record in body.Where(r => r["data"] is JsonArray list && list.Count == 0 && (int)r["type"] != 13)) reply["body"].AsArray().Remove(record);
                NewCards(reply, body);
                return reply.ToJsonString(Options);
            case "casino/entry_hal":
                reply["entry"]["stage"] = int.Parse(sent["stage"]);
                return reply.ToJsonString(Options);
            case "casino/start_hal":
                reply["game_result"]["next_stage"] = int.Parse(sent["stage"]) + 1;
                return reply.ToJsonString(Options);
            case "casino/end_hal":
                JsonNode hal = Data("master/casinoinfo")["high_and_low"].AsArray().First(d => d["deck_id"].ToString() == sent["deck_id"]);
                body[0]["data"][0]["cnt"] = (int)Data("casino/entry_hal")["body"][0]["data"][0]["cnt"] + (int)hal["rate"][int.Parse(sent["stage"])];
                return reply.ToJsonString(Options);
            case "teacher/acceptance":
                JsonNode acceptance = body.First(r => (int)r["type"] == 0)["data"];
                acceptance["accept_disciple"] = sent["accept"] == "1";
                acceptance["only_friend_disciple"] = sent["friend"] == "1";
                return reply.ToJsonString(Options);
            case "user/birthday":
                JsonNode birth = body.First(r => (int)r["type"] == 0)["data"];
                birth["birth_year"] = sent["year"];
                birth["birth_month"] = sent["month"];
                return reply.ToJsonString(Options);
            case "raid/give_up":
                GivenUp.Add(long.Parse(sent["bid"]));
                body.First(r => (int)r["type"] == 10)["data"][0]["boss_id"] = GivenUp.Last();
                return reply.ToJsonString(Options);
            case "raid/list":
                JsonArray bosses = body.First(r => (int)r["type"] == 10)["data"].AsArray();
                foreach (JsonNode boss in bosses.Where(b => GivenUp.Contains((long)b["boss_id"])).ToList()) bosses.Remove(boss);
                return reply.ToJsonString(Options);
        }
        return NewCards(reply, body) || name == "tutorial" || name == "user/parties" || name == "card/compose" ? reply.ToJsonString(Options) : json;
    }

    // Gives each card handed out as new an idx that the user does not hold yet, in all its copies;
    // true when the reply hands one out.
    static bool NewCards(JsonNode reply, List<JsonNode> body)
    {
        Dictionary<long, long> given = new Dictionary<long, long>();
        List<long> held = null;
        foreach (JsonNode record in body.Where(r => (int)r["type"] == 1 && (int?)r["proc"] == 2))
        {
            foreach (JsonNode card in record["data"].AsArray())
            {
                long idx = (long)card["idx"];
                if (given.ContainsKey(idx)) continue;
                held ??= Held().Concat(HandedOut).ToList();
                given[idx] = held.Contains(idx) ? held.Max() + 1 : idx;
                held.Add(given[idx]);
                HandedOut.Add(given[idx]);
            }
        }
        Renumber(reply, given);
        return given.Count > 0;
    }

    static void Renumber(JsonNode node, Dictionary<long, long> given)
    {
        if (node is JsonArray array)
        {
            foreach (JsonNode item in array) Renumber(item, given);
        }
        else if (node is JsonObject obj)
        {
            if (obj["idx"] != null && obj["id"] != null && given.ContainsKey((long)obj["idx"])) obj["idx"] = given[(long)obj["idx"]];
            foreach (KeyValuePair<string, JsonNode> field in obj.ToList()) Renumber(field.Value, given);
        }
    }

    // The data of the user's record of `type` in user/all_data.json.
    static JsonNode UserRecord(int type)
    {
        return Data("user/all_data")["body"].AsArray().First(r => (int)r["type"] == type)["data"];
    }

    // The idx of the user's cards (the card records of user/all_data.json).
    static IEnumerable<long> Held()
    {
        return Data("user/all_data")["body"].AsArray().Where(r => (int)r["type"] == 1).SelectMany(r => r["data"].AsArray()).Select(c => (long)c["idx"]).ToList();
    }

    // The count of the item `id` that the user holds (the item records of user/all_data.json).
    static int HeldItem(int id)
    {
        return Data("user/all_data")["body"].AsArray().Where(r => (int)r["type"] == 2).SelectMany(r => r["data"].AsArray()).Where(i => (int)i["item_id"] == id).Sum(i => (int)i["cnt"]);
    }

    // The data file of the path `name`.
    static JsonNode Data(string name)
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(GameServer.DataFolder, name + ".json")));
    }
}
