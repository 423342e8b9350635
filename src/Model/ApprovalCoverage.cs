/*
 * Models a link in which one approval covers another approved certificate, holding each end as
 * both a navigation property and a foreign key, plus audit data. Create sets every field from its
 * arguments, replacing the UTC-now and active defaults. UpdateDetails changes only the comment and
 * the active flag, leaving both ends and the audit fields as they were.
 */
namespace CertAdmin.Domain.Model;

public class ApprovalCoverage
{
    public int Id { get; set; }

    public Approval? CoveringApproval { get; set; }
    public int CoveringApprovalId { get; set; }

    public Approval? CoveredCertificate { get; set; }
    public int CoveredCertificateId { get; set; }

    public string? CreatedBy { get; set; }
    public string? Comment { get; set; }
    public DateTime CreatedDate { get; set; } = DateTime.UtcNow;
    public bool IsActive { get; set; } = true;

    /// <summary>
    /// Creates a new covering link between two approved certificates.
    /// </summary>
    public static ApprovalCoverage Create(
        int coveringApprovalId,
        int coveredCertificateId,
        string? comment,
        bool isActive,
        string createdBy,
        DateTime createdDate) => new()
        {
            CoveringApprovalId = coveringApprovalId,
            CoveredCertificateId = coveredCertificateId,
            Comment = comment,
            IsActive = isActive,
            CreatedBy = createdBy,
            CreatedDate = createdDate,
        };

    /// <summary>
    /// Updates the coverage comment and active state.
    /// </summary>
    public void UpdateDetails(string? comment, bool isActive)
    {
        // A null comment clears the stored one; the two linked IDs are not touched here.
        Comment = comment;
        IsActive = isActive;
    }
}
