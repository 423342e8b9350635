/*
 * Lists internal workflow stages in declaration order, from Intake to SicDecision.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationInternalWorkflowStage
{
    Intake,
    AssessmentPlanning,
    TechnicalAssessment,
    Recommendation,
    SicDecision
}
