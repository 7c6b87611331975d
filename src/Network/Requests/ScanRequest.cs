/*
 * Request with action scan, carrying a position array, a dir value and an id.
 */
namespace NorsaVio.Network.Requests
{
    public class ScanRequest
    {
        public string a = "scan";
        public float[] pos;
        public float dir;
        public int id;
    }
}
