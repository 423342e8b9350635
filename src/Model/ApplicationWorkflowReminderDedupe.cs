/*
 * Tracks, per submission and reminder key, when a reminder was last checked and when one was last
 * emitted.
 */
namespace CertAdmin.Domain.Model;

public class ApplicationWorkflowReminderDedupe
{
    public long Id { get; set; }
    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationSubmission ApplicationSubmission { get; set; } = null!;
    public string ReminderKey { get; set; } = null!;
    public DateTime? LastCheckedAt { get; set; }
    public DateTime? LastEmittedAt { get; set; }
}
