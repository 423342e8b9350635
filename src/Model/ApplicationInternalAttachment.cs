/*
 * Describes one file attached to a submission's internal workflow: where it is stored, its name,
 * content type and size, who uploaded it and when. It can optionally be tied to a follow-up, and
 * each new instance starts with a fresh Guid as its Id.
 */
namespace CertAdmin.Domain.Model;

public class ApplicationInternalAttachment
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationInternalWorkflow? Workflow { get; set; }
    public Guid? FollowUpId { get; set; }
    public ApplicationInternalFollowUp? FollowUp { get; set; }
    public string StoragePath { get; set; } = null!;
    public string FileName { get; set; } = null!;
    public string ContentType { get; set; } = null!;
    public long SizeBytes { get; set; }
    public int UploadedByEmployeeId { get; set; }
    public Employee? UploadedByEmployee { get; set; }
    public DateTime UploadedAt { get; set; }
    public string? SourceDescription { get; set; }
}
