/*
 * A message posted in a checklist section, optionally tied to one task and to an earlier message
 * it replies to, with author email and optional attachment name, type, storage key and bytes.
 */
namespace CertAdmin.Domain.Model;

public class RevisionChecklistTaskMessage
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    public int RevisionChecklistSectionId { get; set; }
    public RevisionChecklistSection Section { get; set; } = null!;
    /// <summary>
    /// Null means the message belongs to the section as a whole rather than to one task.
    /// </summary>
    public int? RevisionChecklistTaskId { get; set; }
    public RevisionChecklistTask? Task { get; set; }
    /// <summary>
    /// Pointing at another message lets replies form chains.
    /// </summary>
    public int? ReplyToMessageId { get; set; }
    public RevisionChecklistTaskMessage? ReplyToMessage { get; set; }

    public required string AuthorEmail { get; set; }
    public string? ExternalComment { get; set; }
    public bool IsInternal { get; set; }
    public string? FileName { get; set; }
    public string? FileType { get; set; }
    public string? StorageKey { get; set; }
    public byte[]? FileData { get; set; }
}
