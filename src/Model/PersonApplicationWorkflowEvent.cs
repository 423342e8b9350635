/*
 * Defines the stored audit trail of a person-application workflow. Each event belongs to a
 * workflow through ApplicationSubmissionId, records the WorkflowVersion it applied to and an
 * optional acting employee, and owns per-field before/after change rows. Two immutable records
 * describe an initialization snapshot and a single field change. A command receipt row stores an
 * operation id, request fingerprint and result identity per workflow and version.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public sealed record PersonApplicationWorkflowInitialization(
    PersonApplicationStage Stage,
    PersonApplicationInitializationOrigin Origin,
    string? MigrationReviewReason,
    string? ApplicantName,
    string? EmployerName,
    string? EmployerOrganizationNumber,
    PersonApplicationBilling? Billing,
    PersonApplicationIntakeNotificationState IntakeNotificationState,
    int WorkflowVersion);

public sealed record PersonApplicationFieldChange(string Field, string? OldValue, string? NewValue);

public class PersonApplicationWorkflowEvent
{
    public long Id { get; set; }
    public Guid ApplicationSubmissionId { get; set; }
    public PersonApplicationWorkflow Workflow { get; set; } = null!;
    public PersonApplicationWorkflowEventType EventType { get; set; }
    public int? ActorEmployeeId { get; set; }
    public Employee? ActorEmployee { get; set; }
    public DateTime CreatedAt { get; set; }
    public int WorkflowVersion { get; set; }
    public string? Comment { get; set; }
    public int? PersonApprovalId { get; set; }
    /// <summary>
    /// Starts as an empty list, so new events can add change rows without a null check.
    /// </summary>
    public IList<PersonApplicationWorkflowEventChange> Changes { get; set; }
        = new List<PersonApplicationWorkflowEventChange>();
}

public class PersonApplicationWorkflowEventChange
{
    public long Id { get; set; }
    public long WorkflowEventId { get; set; }
    public PersonApplicationWorkflowEvent WorkflowEvent { get; set; } = null!;
    /// <summary>
    /// null! only silences the nullable warning; the value stays null until something assigns it.
    /// </summary>
    public string Field { get; set; } = null!;
    public string? OldValue { get; set; }
    public string? NewValue { get; set; }
}

public class PersonApplicationCommandReceipt
{
    public long Id { get; set; }
    public Guid ApplicationSubmissionId { get; set; }
    public PersonApplicationWorkflow Workflow { get; set; } = null!;
    public string CommandType { get; set; } = null!;
    public string OperationId { get; set; } = null!;
    public string RequestFingerprint { get; set; } = null!;
    public string ResultIdentity { get; set; } = null!;
    public int WorkflowVersion { get; set; }
    public DateTime CreatedAt { get; set; }
}
