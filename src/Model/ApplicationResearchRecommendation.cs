/*
 * Holds one research recommendation for an application's workflow. It is stamped with the
 * ReviewedDataVersion and EvidenceRevision it was made against, which handoff compares with the
 * workflow's current values.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class ApplicationResearchRecommendation
{
    public long Id { get; set; }
    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationInternalWorkflow Workflow { get; set; } = null!;
    public int Round { get; set; }
    public ApplicationResearchRecommendationOutcome Outcome { get; set; }
    public string Summary { get; set; } = null!;
    public string Conditions { get; set; } = null!;
    public int AuthorEmployeeId { get; set; }
    public Employee AuthorEmployee { get; set; } = null!;
    public DateTime SubmittedAt { get; set; }
    /// <summary>
    /// JSON array of assessment submission Guids. Handoff requires it to equal the latest submitted
    /// revisions, in any order.
    /// </summary>
    public string IncludedAssessmentRevisionIds { get; set; } = null!;
    public string ExcludedAssignments { get; set; } = null!;
    public int ReviewedDataVersion { get; set; }
    public int EvidenceRevision { get; set; }
    public int Version { get; set; }
    public bool IsSuperseded { get; set; }
    public bool IsInvalidated { get; set; }
}
