/*
 * Represents one unit of work in an application's internal workflow, with a type, state, optional
 * assignee, due date, round and generation. It may link to an assessment or a follow-up by id, and
 * completion and cancellation times are separate nullable fields.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class ApplicationWorkflowTask
{
    public long Id { get; set; }
    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationInternalWorkflow Workflow { get; set; } = null!;
    public ApplicationWorkflowTaskType Type { get; set; }
    /// <summary>
    /// BeginAssessment counts only tasks whose Type is Assessment and whose State is Open.
    /// </summary>
    public ApplicationWorkflowTaskState State { get; set; }
    public int? AssignedEmployeeId { get; set; }
    public Employee? AssignedEmployee { get; set; }
    public Guid? AssessmentId { get; set; }
    public Guid? FollowUpId { get; set; }
    public int Round { get; set; }
    public int Generation { get; set; }
    public DateTime? DueAt { get; set; }
    public int Version { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime? CompletedAt { get; set; }
    public DateTime? CancelledAt { get; set; }
    public long? CausalEventId { get; set; }
    public string PolicyVersion { get; set; } = null!;
    public string AssignedRole { get; set; } = null!;
    public string WaitingReason { get; set; } = null!;
}
