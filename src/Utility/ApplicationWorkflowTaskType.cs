/*
 * Workflow task kinds, implicitly valued 0 to 7 in declaration order.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationWorkflowTaskType
{
    Intake,
    Planning,
    Assessment,
    ResolveQuestion,
    Consolidate,
    SicDecision,
    CoordinateInformation,
    ReviewInformation,
}
