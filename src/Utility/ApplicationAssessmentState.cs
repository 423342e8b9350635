/*
 * Lists assessment states, with underlying values in declaration order and Pending as zero.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationAssessmentState
{
    Pending,
    InProgress,
    Submitted,
    ClarificationRequested,
    Cancelled,
    Assigned,
    Accepted,
    Cleared
}
