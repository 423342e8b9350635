/*
 * Records one project leader's assignment to an application submission and runs that leader's
 * assessment as a small state machine with optimistic versioning. Each mutating method first
 * compares the caller's expectedVersion with AssessmentVersion, and most then refuse changes once
 * the state is Submitted, Cancelled or Cleared. Each then updates fields and state and increments
 * the version. A caller therefore reads AssessmentVersion, passes it back, and must reread it
 * after every successful call. Submit appends a numbered ApplicationAssessmentSubmission to
 * AssessmentSubmissions and clears the draft. RequestClarification and ResolveClarification open
 * and close a clarification question.
 */
namespace CertAdmin.Domain.Model;

using System.Text.Json;
using CertAdmin.Domain.Utility;

public class ApplicationSubmissionProjectLeaderAssignment
{
    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationSubmission ApplicationSubmission { get; set; } = null!;

    public int ProjectLeaderId { get; set; }
    public Employee ProjectLeader { get; set; } = null!;

    public int AssignedByEmployeeId { get; set; }
    public Employee AssignedByEmployee { get; set; } = null!;

    public DateTime AssignedAt { get; set; }

    public Guid? AssessmentId { get; set; }
    public string? SubjectArea { get; set; }
    public string? Question { get; set; }
    public bool IsRequired { get; set; }
    public DateTime? DueAt { get; set; }
    public ApplicationAssessmentState AssessmentState { get; set; }
    public int AssessmentRound { get; set; }
    /// <summary>
    /// Only this class changes the version, and each successful mutating call adds one. For
    /// example, after reading 3, SaveDraft(3, ...) leaves 4, and a second SaveDraft(3, ...) then
    /// throws.
    /// </summary>
    public int AssessmentVersion { get; private set; }
    public string? DraftOutcome { get; set; }
    public string? DraftRationale { get; set; }
    public string? DraftConditions { get; set; }
    public string? DraftEvidenceReferences { get; set; }
    public DateTime? CancelledAt { get; set; }
    public string? CancellationReason { get; set; }
    public string? ClarificationQuestion { get; private set; }
    public DateTime? ClarificationRequestedAt { get; private set; }

    /// <summary>
    /// Overwrites both draft fields, so a null argument clears one. DraftOutcome and
    /// DraftEvidenceReferences are left untouched. The state moves to InProgress even from
    /// ClarificationRequested.
    /// </summary>
    public void SaveDraft(int expectedVersion, string? rationale, string? conditions)
    {
        EnsureVersion(expectedVersion);
        EnsureWritable();
        DraftRationale = rationale;
        DraftConditions = conditions;
        AssessmentState = ApplicationAssessmentState.InProgress;
        AssessmentVersion++;
    }

    /// <summary>
    /// Only checks and bumps the version, with no state check. This makes callers holding the old
    /// version fail on their next call.
    /// </summary>
    public void AdvanceAssessmentVersion(int expectedVersion)
    {
        EnsureVersion(expectedVersion);
        AssessmentVersion++;
    }

    public ApplicationAssessmentSubmission Submit(
        int expectedVersion, int authorEmployeeId, ApplicationAssessmentOutcome outcome,
        string? rationale, string? conditions, IReadOnlyCollection<Guid>? evidenceIds, DateTime submittedAt)
    {
        EnsureVersion(expectedVersion);
        EnsureWritable();
        if (string.IsNullOrWhiteSpace(rationale))
            throw new ApplicationWorkflowException("Assessment rationale is required.");
        if (outcome == ApplicationAssessmentOutcome.RecommendedWithConditions &&
            string.IsNullOrWhiteSpace(conditions))
            throw new ApplicationWorkflowException("Conditions are required for a conditional assessment.");
        // The next revision is based on the highest existing revision, not on the count. With
        // revisions 1 and 2 it is 3, and with none it is 1. The list must therefore hold every
        // earlier submission.
        var revision = AssessmentSubmissions.Count == 0 ? 1 : AssessmentSubmissions.Max(x => x.Revision) + 1;
        var submission = new ApplicationAssessmentSubmission
        {
            Id = Guid.NewGuid(), ApplicationSubmissionId = ApplicationSubmissionId, ProjectLeaderId = ProjectLeaderId,
            AssessmentId = AssessmentId, Revision = revision, Outcome = outcome, Rationale = rationale.Trim(), Conditions = conditions?.Trim(),
            EvidenceReferences = evidenceIds == null ? null : JsonSerializer.Serialize(evidenceIds),
            AuthorEmployeeId = authorEmployeeId, SubmittedAt = submittedAt
        };
        AssessmentSubmissions.Add(submission);
        // Submitted is one of the states EnsureWritable rejects, so further drafts, submits and
        // clarification requests fail after this.
        AssessmentState = ApplicationAssessmentState.Submitted;
        DraftRationale = null;
        DraftConditions = null;
        AssessmentVersion++;
        return submission;
    }

    public void RequestClarification(int expectedVersion, string question, DateTime at)
    {
        EnsureVersion(expectedVersion);
        EnsureWritable();
        if (string.IsNullOrWhiteSpace(question))
            throw new ApplicationWorkflowException("A clarification question is required.");
        ClarificationQuestion = question.Trim();
        ClarificationRequestedAt = at;
        AssessmentState = ApplicationAssessmentState.ClarificationRequested;
        AssessmentVersion++;
    }

    /// <summary>
    /// Skips EnsureWritable and needs an open clarification instead. The resolution must be
    /// non-blank. With resume false, the question and its time are cleared but the state stays
    /// ClarificationRequested.
    /// </summary>
    public void ResolveClarification(int expectedVersion, string? resolution, bool resume)
    {
        EnsureVersion(expectedVersion);
        if (AssessmentState != ApplicationAssessmentState.ClarificationRequested)
            throw new ApplicationWorkflowException("The assessment has no open clarification.");
        if (string.IsNullOrWhiteSpace(resolution))
            throw new ApplicationWorkflowException("A clarification resolution is required.");
        ClarificationQuestion = null;
        ClarificationRequestedAt = null;
        if (resume) AssessmentState = ApplicationAssessmentState.InProgress;
        AssessmentVersion++;
    }

    /// <summary>
    /// Optimistic concurrency guard. A mismatch means someone else changed the assessment since the
    /// caller read it.
    /// </summary>
    private void EnsureVersion(int expectedVersion)
    {
        if (AssessmentVersion != expectedVersion)
            throw new ApplicationWorkflowException("The assessment has changed. Refresh and retry.");
    }

    /// <summary>
    /// Only the three listed states block edits. InProgress, ClarificationRequested and any other
    /// state pass.
    /// </summary>
    private void EnsureWritable()
    {
        if (AssessmentState is ApplicationAssessmentState.Submitted
            or ApplicationAssessmentState.Cancelled
            or ApplicationAssessmentState.Cleared)
            throw new ApplicationWorkflowException("The assessment cannot be edited in its current state.");
    }

    /// <summary>
    /// History of submitted assessments, which Submit both reads for revision numbers and appends
    /// to.
    /// </summary>
    public IList<ApplicationAssessmentSubmission> AssessmentSubmissions { get; set; } =
        new List<ApplicationAssessmentSubmission>();
}
