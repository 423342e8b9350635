/*
 * Stores one revision of a project leader's assessment for an application, with its outcome,
 * rationale, conditions, evidence references, author and time. It links to both the workflow and
 * the assignment it answers.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class ApplicationAssessmentSubmission
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationInternalWorkflow Workflow { get; set; } = null!;
    public Guid? AssessmentId { get; set; }
    public int ProjectLeaderId { get; set; }
    public ApplicationSubmissionProjectLeaderAssignment Assignment { get; set; }
        = null!;
    /// <summary>
    /// Handoff treats the highest Revision for each assignment as that assignment's current
    /// evidence.
    /// </summary>
    public int Revision { get; set; }
    public ApplicationAssessmentOutcome Outcome { get; set; }
    public string Rationale { get; set; } = null!;
    public string Conditions { get; set; } = null!;
    public string EvidenceReferences { get; set; } = null!;
    public int AuthorEmployeeId { get; set; }
    public Employee AuthorEmployee { get; set; } = null!;
    public DateTime SubmittedAt { get; set; }
}
