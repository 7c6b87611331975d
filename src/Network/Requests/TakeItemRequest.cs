/*
 * Request with action get for one item id, which LocalPlayerController derives from the target's x
 * and z.
 */
namespace NorsaVio.Network.Requests
{
    public class TakeItemRequest
    {
        public string a = "get";
        public int itemid;
    }
}
