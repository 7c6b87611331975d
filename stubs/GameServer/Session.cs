// Stand-in for the game server and asset CDN: one connected player; messages to it go out in order.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

class Session(WebSocket socket)
{
    private Task _sending = Task.CompletedTask;

    public JsonObject User;
    public string Platform;
    public int Map;

    public string Uid => (string)User?["uid"];

    public void Send(JsonObject message)
    {
        var data = Encoding.UTF8.GetBytes(message.ToJsonString());
        lock (this)
        {
            _sending = _sending.ContinueWith(_ => socket.SendAsync(data, WebSocketMessageType.Text, true, default)).Unwrap();
        }
    }
}
