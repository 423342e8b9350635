/*
 * A numbered section of a revision checklist with internal and external titles and descriptions,
 * plus template, lock and not-relevant flags.
 */
namespace CertAdmin.Domain.Model;

public class RevisionChecklistSection
{
    public int Id { get; set; }
    public RevisionChecklist RevisionChecklist { get; set; } = null!;
    public int RevisionChecklistId { get; set; }
    public int SectionNumber { get; set; }
    public required string Title { get; set; }
    public string? Description { get; set; }
    public string? ExternalTitle { get; set; }
    public string? ExternalDescription { get; set; }
    public bool IsInternal { get; set; }
    public bool IsFromTemplate { get; set; }
    public bool IsLocked { get; set; }
    public bool IsNotRelevant { get; set; }

    /// <summary>
    /// Flips the flag, so two calls restore the original value; IsLocked is not checked here.
    /// </summary>
    public void ToggleNotRelevant()
    {
        IsNotRelevant = !IsNotRelevant;
    }
}
