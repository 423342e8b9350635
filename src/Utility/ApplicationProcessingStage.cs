/*
 * Lists application processing stages, serialised to JSON by name because of the converter
 * attribute.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Domain.Utility;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ApplicationProcessingStage
{
    Received,
    UnderReview,
    UnderDevelopment,
    Completed,
    Rejected,
    Archived
}
