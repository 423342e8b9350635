/*
 * Person application stages, serialized to JSON by name; the default value zero is Received.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Domain.Utility;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum PersonApplicationStage
{
    Received,
    AwaitingInvoicing,
    AwaitingPublication,
    Completed,
    Rejected,
}
