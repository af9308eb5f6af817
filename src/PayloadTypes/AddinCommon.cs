/*
 * Defines the JSON response bodies the handlers share: a capability list of key/value strings and
 * a single result code.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ThinkAPSAddin.PayloadTypes
{
    public class CapabilityResponse : Serialization<CapabilityResponse>
    {
        [JsonProperty("CapabilityList")]
        public List<Capability> CapabilityList { get; set; }
        public CapabilityResponse()
        {
            this.CapabilityList = new List<Capability>();
        }
    }

    public class Capability
    {
        [JsonProperty("key")]
        public string Key { get; set; }
        [JsonProperty("value")]
        public string Value { get; set; }
        public Capability()
        {
            this.Key = string.Empty;
            // A new entry defaults to key "" and value "False", the capitalized form that
            // bool.ToString gives.
            this.Value = false.ToString();
        }
    }

    public class CommonResponse : Serialization<CommonResponse>
    {
        /// <summary>
        /// The result code is emitted under the JSON name "ErrorCode", even though the property is
        /// named Value.
        /// </summary>
        [JsonProperty("ErrorCode")]
        public string Value { get; set; }
        public CommonResponse()
        { }
    }
}
