/*
 * Approval types, serialized to JSON by name; None is zero and every other member has a fixed
 * explicit value.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Domain.Utility;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ApprovalTypeId
{
    None = 0,
    TG = 1,
    PS = 2,
    ETA = 3,
    Person = 4,
    EPD = 5,
    AVCP = 6,
    NGS = 7,
    MiljøS = 8,
}
