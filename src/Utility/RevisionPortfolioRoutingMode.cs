/*
 * Revision portfolio routing modes, serialized to JSON by name; the default zero is Automatic.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Domain.Utility;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum RevisionPortfolioRoutingMode
{
    Automatic,
    DirectAssigneesOnly,
    Excluded,
}
