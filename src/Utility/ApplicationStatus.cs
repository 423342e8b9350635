/*
 * Lists overall application statuses, which JSON carries as member names through the converter.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Domain.Utility;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ApplicationStatus
{
    Received,
    UnderReview,
    TransferredToCertAdmin,
    Rejected,
    Approved,
    Closed
}
