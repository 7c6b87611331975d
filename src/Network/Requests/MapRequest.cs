/*
 * Request with action map, carrying a map id and a position array.
 */
namespace NorsaVio.Network.Requests
{
    public class MapRequest
    {
        public string a = "map";
        public int id;
        public float[] pos;
    }
}
