/*
 * Tracks one request for more information during internal review: the reason and question, the
 * requesting, coordinating and target reviewer employees, contact details, the received note and
 * the review result, plus the stage to resume afterwards.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class ApplicationInternalFollowUp
{
    /// <summary>
    /// Id defaults to a new Guid, so each new instance gets a distinct Id without the caller
    /// setting one.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationInternalWorkflow Workflow { get; set; } = null!;
    public string Reason { get; set; } = null!;
    public string Question { get; set; } = null!;
    public int RequestingEmployeeId { get; set; }
    public Employee RequestingEmployee { get; set; } = null!;
    public int? CoordinatorEmployeeId { get; set; }
    public Employee? CoordinatorEmployee { get; set; }
    public int? TargetReviewerEmployeeId { get; set; }
    public Employee? TargetReviewerEmployee { get; set; }
    public string AffectedAssessmentIds { get; set; } = null!;
    public ApplicationInternalWorkflowStage ResumeStage { get; set; }
    /// <summary>
    /// The Requested, Sent and Insufficient states block ValidateHandoff; other states let handoff
    /// continue.
    /// </summary>
    public ApplicationInternalFollowUpState State { get; set; }
    public string ContactChannel { get; set; } = null!;
    public DateTime? ContactedAt { get; set; }
    public string ContactReference { get; set; } = null!;
    public DateTime? NextFollowUpAt { get; set; }
    public string ReceivedNote { get; set; } = null!;
    public int EvidenceRevision { get; set; }
    public int Version { get; set; }
    public string ReviewOutcome { get; set; } = null!;
    public string ReviewReason { get; set; } = null!;
}
