/*
 * Records one event in a submission's internal workflow: its type, the acting employee and time,
 * and optional links to a task, assessment or recommendation. It can also carry a reason,
 * correlation and idempotency keys, and the id and version of a rule.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class ApplicationInternalWorkflowEvent
{
    public long Id { get; set; }
    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationInternalWorkflow? Workflow { get; set; }
    public ApplicationInternalWorkflowEventType EventType { get; set; }
    public long? TaskId { get; set; }
    public Guid? AssessmentId { get; set; }
    public long? RecommendationId { get; set; }
    public int? ActorEmployeeId { get; set; }
    public Employee? ActorEmployee { get; set; }
    public DateTime CreatedAt { get; set; }
    public string? Reason { get; set; }
    public string? CorrelationId { get; set; }
    public string? IdempotencyKey { get; set; }
    public string? RuleId { get; set; }
    public string? RuleVersion { get; set; }
}
