/*
 * Lists application assessment outcomes; underlying values run from zero in declaration order.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationAssessmentOutcome
{
    Recommended,
    RecommendedWithConditions,
    ClarificationRequired,
    NotRecommended
}
