/*
 * Models a link marking one approval as a duplicate of a main approval, holding both as navigation
 * properties and foreign keys with creator, comment and creation time. Create fills every field
 * from its arguments, and UpdateComment replaces only the comment, null included.
 */
namespace CertAdmin.Domain.Model;

public class ApprovalDuplicate
{
    public int Id { get; set; }

    public Approval? MainCertificate { get; set; }
    public int MainCertificateId { get; set; }

    public Approval? DuplicateCertificate { get; set; }
    public int DuplicateCertificateId { get; set; }

    public string? CreatedBy { get; set; }
    public string? Comment { get; set; }
    /// <summary>
    /// Takes the UTC time of construction, which Create then overwrites with the caller-supplied
    /// date.
    /// </summary>
    public DateTime CreatedDate { get; set; } = DateTime.UtcNow;

    /// <summary>
    /// Creates a new duplicate link between a main and duplicate approval.
    /// </summary>
    public static ApprovalDuplicate Create(
        int mainCertificateId,
        int duplicateCertificateId,
        string? comment,
        string createdBy,
        DateTime createdDate) => new()
        {
            MainCertificateId = mainCertificateId,
            DuplicateCertificateId = duplicateCertificateId,
            Comment = comment,
            CreatedBy = createdBy,
            CreatedDate = createdDate,
        };

    /// <summary>
    /// Updates the duplicate link comment.
    /// </summary>
    public void UpdateComment(string? comment) => Comment = comment;
}
