/*
 * Lists internal follow-up states; underlying values start at zero with Open.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationInternalFollowUpState
{
    Open,
    InformationReceived,
    Accepted,
    Insufficient,
    Cancelled,
    Requested,
    Sent
}
