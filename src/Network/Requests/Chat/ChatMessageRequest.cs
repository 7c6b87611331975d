namespace NorsaVio.Network.Requests.Chat
{
    public class ChatMessageRequest
    {
        public string a = "msg";
        public string msg;
        // The addressee's uid; null for the public chat.
        public string tid;
    }
}
