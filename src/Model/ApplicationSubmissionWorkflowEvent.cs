/*
 * Records one workflow event on an application submission: its type, the acting employee, the
 * targeted role, an optional comment and its creation time. The event owns a list of recipient
 * rows, each pairing the event's Id with one employee.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class ApplicationSubmissionWorkflowEvent
{
    /// <summary>
    /// Recipient rows point back to this value through WorkflowEventId.
    /// </summary>
    public long Id { get; set; }

    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationSubmission ApplicationSubmission { get; set; } = null!;

    public ApplicationWorkflowEventType EventType { get; set; }

    public int ActorEmployeeId { get; set; }
    public Employee ActorEmployee { get; set; } = null!;

    public ApplicationWorkflowTargetRole TargetRole { get; set; }

    public string? Comment { get; set; }

    public DateTime CreatedAt { get; set; }

    public IList<ApplicationSubmissionWorkflowEventRecipient> Recipients { get; set; } =
        new List<ApplicationSubmissionWorkflowEventRecipient>();
}

public class ApplicationSubmissionWorkflowEventRecipient
{
    public long WorkflowEventId { get; set; }
    public ApplicationSubmissionWorkflowEvent WorkflowEvent { get; set; } = null!;

    public int EmployeeId { get; set; }
    public Employee Employee { get; set; } = null!;
}
