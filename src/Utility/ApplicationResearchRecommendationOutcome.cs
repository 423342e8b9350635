/*
 * Lists research recommendation outcomes, with underlying values counting from zero in declaration
 * order.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationResearchRecommendationOutcome
{
    Proceed,
    ProceedWithConditions,
    NeedsInformation,
    DoNotProceed
}
