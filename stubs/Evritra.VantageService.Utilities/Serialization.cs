// Stand-in for the host's library: JSON for payload classes, handed on to Newtonsoft.Json so that
// their [JsonProperty] names are what goes on the wire.
using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.SerializeUtil
{
    public abstract class Serialization<T>
    {
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static T FromJson(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
