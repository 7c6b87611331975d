using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NorsaVio.Network.Responses
{
    // A server message: `a` names the answered action, `cmd` a message the server starts.
    public class APIResponse
    {
        public string a, cmd, err, txt, fid;
        public int res;
        public string[] errors;

        public bool Success => res == 1;

        public static APIResponse GetResponseObject(string json) => GetResponseOfType<APIResponse>(json);

        public static T GetResponseOfType<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        // True, with its type, for a relayed user message (`msg` an object); false for chat text.
        public static bool GetMessageResponseType(string json, out string type)
        {
            type = (JObject.Parse(json)["msg"] as JObject)?.Value<string>("type");
            return type != null;
        }
    }
}
