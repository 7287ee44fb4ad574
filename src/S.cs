/*
 * Holds string messages in V as type, sender net ID and recipient (empty for everyone), then
 * payload; JsonProperty lets Newtonsoft serialize V.
 */
using CodeTalker.Packets;
using Newtonsoft.Json;

namespace Homebrewery
{
    internal sealed class S : PacketBase
    {
        public override string PacketSourceGUID => "Homebrewery";

        [JsonProperty]
        public string[] V { get; set; }

        public S() { }
        public S(string type, string sender, string[] values = null, string recipient = "")
        {
            V = [type, sender, recipient, .. values ?? []];
        }
    }
}
