/*
 * A checklist attached to an approval that tracks whether it is active and who completed it when;
 * a static helper sets IsActive across a set of checklists.
 */
namespace CertAdmin.Domain.Model;

public class RevisionChecklist
{
    public int Id { get; set; }
    public Approval Approval { get; set; } = null!;
    public int ApprovalId { get; set; }
    public required string Title { get; set; }
    public string? CreatedBy { get; set; }
    public string? InternalNote { get; set; }
    public bool IsActive { get; set; }
    public DateTime? CompletedAt { get; set; }
    public string? CompletedBy { get; set; }
    public DateTime CreatedDate { get; set; } = DateTime.UtcNow;

    /// <summary>
    /// Matches by Id rather than by reference: matching checklists become active, every other one
    /// inactive.
    /// </summary>
    public static void ActivateOnly(IEnumerable<RevisionChecklist> checklists, RevisionChecklist activeChecklist)
    {
        foreach (var checklist in checklists)
        {
            checklist.IsActive = checklist.Id == activeChecklist.Id;
        }
    }

    /// <summary>
    /// A second call undoes completion; reopening leaves IsActive false, so the checklist must be
    /// reactivated separately.
    /// </summary>
    public void ToggleCompleted(DateTime completedAt, string completedBy)
    {
        if (CompletedAt.HasValue)
        {
            CompletedAt = null;
            CompletedBy = null;
            return;
        }

        CompletedAt = completedAt;
        CompletedBy = completedBy;
        IsActive = false;
    }
}
