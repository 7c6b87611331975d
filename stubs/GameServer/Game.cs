// Stand-in for the game server and asset CDN: the game protocol; answers are computed from what the players send.
using System.Net.WebSockets;
using System.Text.Json.Nodes;

class Game(JsonArray users)
{
    private const int RespawnSeconds = 60, ScanRange = 150, ChatKept = 50;
    private static readonly string[] Codes = { "w0", "w1", "w2", "w0", "w1", "w2", "k0", "k1", "m0", "m1", "h0", "h1", "s0" };
    private readonly List<Session> _sessions = new();
    private readonly HashSet<(int map, int id)> _taken = new();
    private readonly List<JsonObject> _chat = new();

    public async Task Play(WebSocket socket, CancellationToken stopping)
    {
        var session = new Session(socket);
        lock (this) _sessions.Add(session);
        var buffer = new byte[8192];
        var text = new MemoryStream();
        try
        {
            while (true)
            {
                var result = await socket.ReceiveAsync(buffer, stopping);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, default);
                    break;
                }
                text.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    var message = JsonNode.Parse(text.ToArray()).AsObject();
                    text.SetLength(0);
                    lock (this) Handle(session, message);
                }
            }
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException)
        {
        }
        finally
        {
            lock (this)
            {
                Leave(session);
                _sessions.Remove(session);
            }
        }
    }

    private void Handle(Session s, JsonObject m)
    {
        var a = (string)m["a"];
        Console.WriteLine($"{s.Uid ?? "-"} {m.ToJsonString()}");
        var answer = new JsonObject { ["a"] = a, ["res"] = 1 };
        switch (a)
        {
            case "auth":
                var user = users.FirstOrDefault(u => (string)u["login"] == (string)m["login"]);
                if (user == null || (string)user["pwd"] != (string)m["pwd"])
                {
                    answer["res"] = 0;
                    answer["err"] = string.IsNullOrEmpty((string)m["login"]) ? "Enter your login." : "Wrong login or password.";
                    break;
                }
                (s.User, s.Platform, s.Map) = (user.AsObject(), (string)m["client"], (int)user["map"]);
                s.Send(answer);
                answer = user.DeepClone().AsObject();
                answer.Remove("pwd");
                answer["a"] = "room";
                answer["res"] = 1;
                break;
            case "map":
                var pos = m["pos"];
                answer["items"] = ToJson(Items((int)m["id"], ChunkOf((double)pos[0]), ChunkOf((double)pos[2])));
                break;
            case "scan":
                (double px, double pz) = ((double)m["pos"][0], (double)m["pos"][2]);
                var near = new List<(int x, int z, string t)>();
                for (var cx = ChunkOf(px - ScanRange); cx <= ChunkOf(px + ScanRange); cx++)
                for (var cz = ChunkOf(pz - ScanRange); cz <= ChunkOf(pz + ScanRange); cz++)
                {
                    near.AddRange(Items((int)m["id"], cx, cz).Where(i => i.t[0] is 'w' or 'k' && Math.Pow(i.x - px, 2) + Math.Pow(i.z - pz, 2) <= ScanRange * ScanRange));
                }
                answer["tm"] = 3;
                answer["items"] = ToJson(near);
                break;
            case "get":
                if (Take(s.Map, (int)m["itemid"]) == null)
                {
                    answer["res"] = 0;
                    answer["err"] = "There is nothing to take here.";
                }
                break;
            case "list":
                var online = _sessions.Where(p => p.User != null).DistinctBy(p => p.Uid).Select(p => (JsonNode)new JsonObject
                {
                    ["key"] = p.Uid, ["uid"] = p.Uid, ["login"] = (string)p.User["login"], ["name"] = (string)p.User["name"],
                    ["race"] = (int)p.User["race"], ["male"] = (bool)p.User["male"], ["sex"] = (bool)p.User["male"] ? 0 : 1,
                    ["platform"] = p.Platform
                });
                var chat = _chat.Where(c => (string)c["to"] == "0" || (string)c["to"] == s.Uid || (string)c["from"] == s.Uid);
                answer = new JsonObject
                {
                    ["cmd"] = "list", ["users"] = new JsonArray(online.ToArray()),
                    ["messages"] = new JsonArray(chat.Select(c => c.DeepClone()).ToArray())
                };
                break;
            case "msg":
                var tid = (string)m["tid"];
                _chat.Insert(0, new JsonObject
                {
                    ["from"] = s.Uid, ["to"] = tid ?? "0", ["sender"] = (string)s.User?["name"], ["reciever"] = Name(tid),
                    ["date"] = DateTime.Now.ToString("HH:mm"), ["message"] = (string)m["msg"]
                });
                if (_chat.Count > ChatKept)
                {
                    _chat.RemoveAt(ChatKept);
                }
                foreach (var p in Others(s).Where(p => tid == null || p.Uid == tid))
                {
                    p.Send(new JsonObject { ["cmd"] = "msg", ["fid"] = s.Uid, ["msg"] = (string)m["msg"] });
                }
                break;
            case "umsg":
                var body = m["msg"].AsObject();
                var type = (string)body["type"];
                if (type is "chmap" or "move")
                {
                    s.Map = (int)body["map"];
                }
                if (type == "crstate" && (int)body["done"] == 1)
                {
                    var felled = Take(s.Map, (int)body["itemid"]);
                    s.Send(new JsonObject { ["cmd"] = "finish_craft", ["txt"] = felled?[0] == 'k' ? "Stone mined: +1 stone." : "Tree felled: +1 wood." });
                }
                Relay(s, body);
                return;
            case "logout":
                Leave(s);
                break;
            case "attack":
                answer["txt"] = $"You attack {Name((string)m["tid"])}; they stand their ground.";
                break;
            case "robbery":
                answer["txt"] = "Robbers are on their way!";
                break;
        }
        s.Send(answer);
    }

    private IEnumerable<Session> Others(Session s) => _sessions.Where(p => p != s && p.User != null);

    private string Name(string uid) => (string)users.FirstOrDefault(u => (string)u["uid"] == uid)?["name"];

    private void Relay(Session s, JsonObject body)
    {
        foreach (var p in Others(s))
        {
            p.Send(new JsonObject { ["cmd"] = "msg", ["fid"] = s.Uid, ["msg"] = body.DeepClone() });
        }
    }

    private void Leave(Session s)
    {
        if (s.User != null)
        {
            Relay(s, new JsonObject { ["type"] = "reqlst" });
            s.User = null;
        }
    }

    // World geometry of the client: tiles of 80 units, chunks of 4x4 tiles.
    private static int ChunkOf(double coordinate) => (int)Math.Floor(Math.Round(coordinate / 80) / 4);

    private static int Id(int x, int z) => x * 10000 + z;

    // The chunk's items: a handful, the same for a map and chunk every time, less those taken.
    private IEnumerable<(int x, int z, string t)> Items(int map, int cx, int cz)
    {
        var random = new Random(map * 7919 + cx * 104729 + cz * 1299709);
        for (var n = random.Next(4, 8); n > 0; n--)
        {
            var (x, z, t) = (cx * 320 - 30 + random.Next(300), cz * 320 - 30 + random.Next(300), Codes[random.Next(Codes.Length)]);
            if (!_taken.Contains((map, Id(x, z))))
            {
                yield return (x, z, t);
            }
        }
    }

    // Removes the item with that id; it comes back after RespawnSeconds to the players on the map.
    private string Take(int map, int id)
    {
        var x = (int)Math.Round(id / 10000.0);
        var item = Items(map, ChunkOf(x), ChunkOf(id - x * 10000)).FirstOrDefault(i => Id(i.x, i.z) == id);
        if (item.t == null)
        {
            return null;
        }
        _taken.Add((map, id));
        Task.Delay(RespawnSeconds * 1000).ContinueWith(_ =>
        {
            lock (this)
            {
                _taken.Remove((map, id));
                foreach (var p in _sessions.Where(p => p.User != null && p.Map == map))
                {
                    p.Send(new JsonObject { ["cmd"] = "spawn", ["items"] = ToJson(new[] { item }) });
                }
            }
        });
        return item.t;
    }

    private static JsonArray ToJson(IEnumerable<(int x, int z, string t)> items) =>
        new(items.Select(i => (JsonNode)new JsonObject { ["x"] = i.x, ["z"] = i.z, ["t"] = i.t }).ToArray());
}
