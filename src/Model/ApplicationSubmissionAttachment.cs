/*
 * Holds the metadata for one file attached to an application submission: its name, content type,
 * size in bytes, storage path and kind, linked to the submission by its id.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class ApplicationSubmissionAttachment
{
    public Guid Id { get; set; }
    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationSubmission ApplicationSubmission { get; set; } = null!;
    public string FileName { get; set; } = null!;
    public string ContentType { get; set; } = null!;
    public long SizeBytes { get; set; }
    public string StoragePath { get; set; } = null!;
    public ApplicationAttachmentKind AttachmentKind { get; set; }
}
