/*
 * Guards the internal review of one application submission through AssessmentPlanning and
 * TechnicalAssessment up to handoff from the SicDecision stage. Methods either advance Stage or
 * only validate, and every broken rule throws ApplicationWorkflowException. EnsureOpen runs first,
 * so nothing proceeds once the submission is Approved, Closed or archived. At handoff, the
 * workflow's ReviewedDataVersion and EvidenceRevision must match the current recommendation's, and
 * its included assessment revisions must match the latest submitted ones.
 */
using System.Text.Json;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

/// <summary>
/// Deriving from InvalidOperationException lets callers catch workflow rule failures either by this
/// type or as any invalid operation.
/// </summary>
public sealed class ApplicationWorkflowException(string message)
    : InvalidOperationException(message);

public class ApplicationInternalWorkflow
{
    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationSubmission ApplicationSubmission { get; set; } = null!;
    public ApplicationInternalWorkflowStage Stage { get; set; }
    public string ReviewedCompanyName { get; set; } = null!;
    public int? ReviewedCompanyId { get; set; }
    public string ReviewedCompanyOrganizationNumber { get; set; } = null!;
    public ApprovalTypeId? ReviewedApprovalTypeId { get; set; }
    public string ReviewedClassification { get; set; } = null!;
    public string ReviewedProductType { get; set; } = null!;
    public string ReviewedProductGroupIds { get; set; } = null!;
    /// <summary>
    /// CompleteIntake increments this value. A recommendation stamped with an older value fails
    /// ValidateHandoff.
    /// </summary>
    public int ReviewedDataVersion { get; set; }
    public int AssessmentSetRevision { get; set; }
    public int CurrentAssessmentRound { get; set; }
    public int EvidenceRevision { get; set; }
    public ApplicationWorkflowInitializationOrigin InitializationOrigin { get; set; }
    public DateTime InitializedAt { get; set; }
    public long? CurrentRecommendationId { get; set; }
    public ApplicationResearchRecommendation? CurrentRecommendation { get; set; }
    public IList<ApplicationResearchRecommendation> Recommendations { get; set; }
        = [];
    public IList<ApplicationAssessmentSubmission> AssessmentSubmissions { get; set; }
        = [];
    public IList<ApplicationWorkflowTask> Tasks { get; set; } = [];
    public IList<ApplicationInternalFollowUp> FollowUps { get; set; } = [];
    public IList<ApplicationInternalAttachment> Attachments { get; set; } = [];
    public IList<ApplicationInternalWorkflowEvent> Events { get; set; } = [];
    public IList<ApplicationWorkflowCommandReceipt> CommandReceipts { get; set; } = [];

    /// <summary>
    /// Only a positive leader id is checked before Stage moves to AssessmentPlanning. Each call
    /// increments ReviewedDataVersion, for example from 3 to 4, so a recommendation stamped 3 can
    /// no longer be handed off.
    /// </summary>
    public void CompleteIntake(int headOfResearchId, DateTime at)
    {
        EnsureOpen();
        if (headOfResearchId <= 0)
        {
            throw new ApplicationWorkflowException(
                "An eligible research leader is required.");
        }

        Stage = ApplicationInternalWorkflowStage.AssessmentPlanning;
        ReviewedDataVersion++;
    }

    public void BeginAssessment()
    {
        EnsureOpen();
        // Only tasks of type Assessment in the Open state count; an Assessment task in any other
        // state does not.
        if (!Tasks.Any(x =>
                x.Type == ApplicationWorkflowTaskType.Assessment &&
                x.State == ApplicationWorkflowTaskState.Open))
        {
            throw new ApplicationWorkflowException(
                "At least one assessment assignment is required.");
        }

        Stage = ApplicationInternalWorkflowStage.TechnicalAssessment;
    }

    /// <summary>
    /// Checks assignment states without changing anything. Cancelled assignments are dropped first,
    /// so if the only required assignment was cancelled, the first check fails. Example: required A
    /// Submitted with optional B Accepted fails the third check; cancelling B lets it pass.
    /// </summary>
    public void ValidateRecommendation()
    {
        EnsureOpen();
        var assignments = ApplicationSubmission.ProjectLeaderAssignments
            .Where(assignment =>
                assignment.AssessmentState != ApplicationAssessmentState.Cancelled)
            .ToList();
        if (assignments.Count == 0 || assignments.All(x => !x.IsRequired))
        {
            throw new ApplicationWorkflowException(
                "At least one required assessment is required.");
        }

        if (assignments.Any(x =>
                x.IsRequired &&
                x.AssessmentState != ApplicationAssessmentState.Submitted))
        {
            throw new ApplicationWorkflowException(
                "All required assessments must be submitted.");
        }

        if (assignments.Any(assignment =>
                !assignment.IsRequired &&
                assignment.AssessmentState is
                    ApplicationAssessmentState.Assigned or
                    ApplicationAssessmentState.Accepted or
                    ApplicationAssessmentState.ClarificationRequested))
        {
            throw new ApplicationWorkflowException(
                "Optional assessments must be submitted, cancelled, or explicitly excluded.");
        }
    }

    /// <summary>
    /// Skips EnsureOpen. IsInvalidated is set only on a loaded CurrentRecommendation; when only the
    /// id is set, clearing it is the sole effect. ValidateHandoff then fails its first check until
    /// a new recommendation is set.
    /// </summary>
    public void InvalidateRecommendation()
    {
        if (CurrentRecommendation is not null)
        {
            CurrentRecommendation.IsInvalidated = true;
        }
        CurrentRecommendationId = null;
        CurrentRecommendation = null;
    }

    /// <summary>
    /// Checks run in order, and the first failure throws. The expected id and evidence revision let
    /// a caller prove it acted on the recommendation it saw.
    /// </summary>
    public void ValidateHandoff(
        long expectedRecommendationId,
        int expectedEvidenceRevision,
        bool conditionsAcknowledged)
    {
        EnsureOpen();
        var recommendation = CurrentRecommendation;
        if (recommendation is null ||
            recommendation.Id != expectedRecommendationId ||
            recommendation.IsInvalidated ||
            recommendation.IsSuperseded)
        {
            throw new ApplicationWorkflowException(
                "The current recommendation is no longer valid.");
        }

        if (Stage != ApplicationInternalWorkflowStage.SicDecision ||
            recommendation.ReviewedDataVersion != ReviewedDataVersion)
        {
            throw new ApplicationWorkflowException(
                "The reviewed intake or workflow stage has changed.");
        }

        // Re-applies the assignment rules at handoff time, not only when the recommendation was
        // made.
        ValidateRecommendation();
        if (FollowUps.Any(followUp => followUp.State is
                ApplicationInternalFollowUpState.Requested or
                ApplicationInternalFollowUpState.Sent or
                ApplicationInternalFollowUpState.Insufficient))
        {
            throw new ApplicationWorkflowException(
                "Outstanding information must be reviewed before case handoff.");
        }

        // For each Submitted assignment, takes the Id of its highest Revision submission, or
        // Guid.Empty when it has none, then sorts the Ids. Example: revisions 1 and 2 on one
        // assignment contribute revision 2's Id, so a recommendation that lists revision 1 fails.
        var submittedRevisions = ApplicationSubmission.ProjectLeaderAssignments
            .Where(assignment =>
                assignment.AssessmentState == ApplicationAssessmentState.Submitted)
            .Select(assignment => assignment.AssessmentSubmissions
                .MaxBy(revision => revision.Revision)?.Id ?? Guid.Empty)
            .Order()
            .ToArray();
        // A JSON null yields an empty list. Malformed JSON throws JsonException, not the workflow
        // exception.
        var includedRevisions =
            JsonSerializer.Deserialize<Guid[]>(
                recommendation.IncludedAssessmentRevisionIds) ??
            Array.Empty<Guid>();
        // Both sides are sorted, so order is ignored, but duplicates and counts must match
        // exactly.
        if (!submittedRevisions.SequenceEqual(includedRevisions.Order()))
        {
            throw new ApplicationWorkflowException(
                "The submitted assessment evidence has changed.");
        }

        if (recommendation.EvidenceRevision != EvidenceRevision ||
            EvidenceRevision != expectedEvidenceRevision)
        {
            throw new ApplicationWorkflowException(
                "The recommendation evidence has changed.");
        }

        // Any outcome other than Proceed or ProceedWithConditions stops here. With conditions, the
        // caller must also acknowledge them.
        if (recommendation.Outcome is not (
            ApplicationResearchRecommendationOutcome.Proceed or
            ApplicationResearchRecommendationOutcome.ProceedWithConditions))
        {
            throw new ApplicationWorkflowException(
                "Only a proceeding recommendation can be handed off.");
        }

        if (recommendation.Outcome ==
                ApplicationResearchRecommendationOutcome.ProceedWithConditions &&
            !conditionsAcknowledged)
        {
            throw new ApplicationWorkflowException(
                "Recommendation conditions must be acknowledged.");
        }
    }

    /// <summary>
    /// Approved, Closed and any archived submission count as terminal.
    /// </summary>
    private void EnsureOpen()
    {
        if (ApplicationSubmission.Status is ApplicationStatus.Approved or
                ApplicationStatus.Closed ||
            ApplicationSubmission.ArchivedAt is not null)
        {
            throw new ApplicationWorkflowException(
                "Terminal applications cannot change internal workflow.");
        }
    }
}
