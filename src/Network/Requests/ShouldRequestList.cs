namespace NorsaVio.Network.Requests
{
    // Relayed to the other players, who then ask for the player list again.
    public class ShouldRequestList
    {
        public class Message
        {
            public string type = "reqlst";
        }

        public string a = "umsg";
        public Message msg = new Message();
    }
}
