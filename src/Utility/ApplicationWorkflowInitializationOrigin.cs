/*
 * Names the origins from which an application workflow can be initialized.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationWorkflowInitializationOrigin
{
    NewSubmission,
    MigratedLegacyAssignment,
    NeedsReview,
}
