/*
 * Lists the kinds of internal workflow events for an application, covering intake, assessment,
 * clarification, follow-up, tasks, linking and archiving; underlying values follow declaration
 * order, so inserting a member shifts every later value.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationInternalWorkflowEventType
{
    Initialized,
    IntakeCompleted,
    AssessmentAssigned,
    AssessmentSubmitted,
    ClarificationRequested,
    RecommendationSubmitted,
    FollowUpCreated,
    InformationReceived,
    TaskCreated,
    TaskCompleted,
    ClarificationResolved,
    AssessmentReopened,
    AssessmentCancelled,
    AssessmentReassigned,
    DueDateChanged,
    ReturnedForReview,
    FollowUpReviewed,
    FollowUpCancelled,
    ApprovalCaseLinked,
    Rejected,
    Archived,
    Restored,
    ApprovalUnlinked,
    InternalAttachmentRegistered,
    FollowUpContactRecorded
}
