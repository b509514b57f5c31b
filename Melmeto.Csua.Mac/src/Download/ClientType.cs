/*
 * Lists three mail client kinds, which Json.NET reads and writes as their names rather than as
 * numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Melmeto.Csua.Mac.Download
{
    [JsonConverter(typeof(StringEnumConverter))]
    enum ClientType
    {
        WindowsOutlook,

        MacOutlook,

        MacMail
    }
}
