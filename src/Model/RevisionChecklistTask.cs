/*
 * A checklist task assigned to someone, finished either by CompletedAt or by reviewer approvals.
 * IsCompletedByApprovals decides approval-based completion and is reused by the reminder check and
 * the activation helper, so changing it shifts both. ApplyApprovals writes the approval flags with
 * their audit fields, and the static helpers set IsActive across a set of tasks.
 */
namespace CertAdmin.Domain.Model;

public class RevisionChecklistTask
{
    /// <summary>
    /// The reminder check compares AssignedTo to this exact value, so any other assignee never gets
    /// a task-level reminder.
    /// </summary>
    public const string HolderAssignee = "Innehaver";

    public int Id { get; set; }
    public RevisionChecklistSection Section { get; set; } = null!;
    public int SectionId { get; set; }

    public string? Description { get; set; }
    public string? ExternalDescription { get; set; }
    public bool IsInternal { get; set; }
    public required string Owner { get; set; }
    public required string OwnerEmail { get; set; }
    public DateTime? OwnerDate { get; set; }
    public required string AssignedTo { get; set; }
    public bool ProjectLeaderApproved { get; set; }
    public bool QualityAssurerApproved { get; set; }
    public int Order { get; set; }

    public DateTime? DueDate { get; set; }
    public DateTime? CompletedAt { get; set; }

    public string? InternalNote { get; set; }
    public string? ProjectLeaderNote { get; set; }
    public string? CustomerNote { get; set; }

    public bool RequiresDocument { get; set; }
    public bool RequiresProjectLeaderApproval { get; set; }
    public bool RequiresQualityAssurerApproval { get; set; }

    public string? ProjectLeaderApprovedBy { get; set; }
    public DateTime? ProjectLeaderApprovedAt { get; set; }
    public string? QualityAssurerApprovedBy { get; set; }
    public DateTime? QualityAssurerApprovedAt { get; set; }
    public bool IsActive { get; set; }
    public bool IsFromTemplate { get; set; }
    public bool IsLocked { get; set; }
    public bool IsNotRelevant { get; set; }
    public DateOnly? LastReminderSentOn { get; set; }

    // Task-level reminders apply only to open holder tasks: one week before the due date,
    // and on the due date and every 7 days after it.
    public bool IsReminderDue(DateOnly today)
    {
        // Nothing in this class sets LastReminderSentOn, so whoever sends the reminder must record
        // today there to prevent a repeat on the same day.
        if (IsInternal || IsNotRelevant || AssignedTo != HolderAssignee ||
            DueDate is null || CompletedAt is not null || IsCompletedByApprovals() ||
            LastReminderSentOn == today)
            return false;

        // Negative before the due date and time of day is dropped; e.g. due on the 10th, today the
        // 3rd gives -7 and today the 24th gives 14.
        var daysOverdue = today.DayNumber - DateOnly.FromDateTime(DueDate.Value).DayNumber;
        // && binds tighter than ||, so this means -7, or non-negative and a multiple of 7: days
        // -7, 0, 7 and 14 trigger, -1 and 3 do not.
        return daysOverdue == -7 || daysOverdue >= 0 && daysOverdue % 7 == 0;
    }

    /// <summary>
    /// Matches by Id rather than by reference: the matching task becomes active, every other one
    /// inactive.
    /// </summary>
    public static void ActivateOnly(IEnumerable<RevisionChecklistTask> tasks, RevisionChecklistTask activeTask)
    {
        foreach (var task in tasks)
        {
            task.IsActive = task.Id == activeTask.Id;
        }
    }

    /// <summary>
    /// Clears IsActive on every task, then activates the first task in enumeration order that
    /// belongs to the assignee and is still open; if none qualifies, all stay inactive.
    /// </summary>
    public static void ActivateFirstPendingAssigneeTask(IEnumerable<RevisionChecklistTask> tasks, string assignee)
    {
        RevisionChecklistTask? activeTask = null;
        foreach (var task in tasks)
        {
            task.IsActive = false;
            if (activeTask is null && task.AssignedTo == assignee && !task.IsNotRelevant &&
                task.CompletedAt is null && !task.IsCompletedByApprovals())
            {
                activeTask = task;
            }
        }
        // The loop has already cleared this task's flag, so it ends up the only active one.
        if (activeTask is not null) activeTask.IsActive = true;
    }

    public void ToggleNotRelevant()
    {
        IsNotRelevant = !IsNotRelevant;
    }

    // A reviewer approval decision clears or sets the stored audit identity consistently.
    public void ApplyApprovals(
        bool projectLeaderApproved,
        bool qualityAssurerApproved,
        DateTime approvedAt,
        string approvedBy)
    {
        // Audit fields change only when a flag changes, so repeating an approval keeps the first
        // approver and time; one call stamps the same approver and time on both roles.
        if (projectLeaderApproved != ProjectLeaderApproved)
        {
            ProjectLeaderApproved = projectLeaderApproved;
            ProjectLeaderApprovedBy = projectLeaderApproved ? approvedBy : null;
            ProjectLeaderApprovedAt = projectLeaderApproved ? approvedAt : null;
        }

        if (qualityAssurerApproved != QualityAssurerApproved)
        {
            QualityAssurerApproved = qualityAssurerApproved;
            QualityAssurerApprovedBy = qualityAssurerApproved ? approvedBy : null;
            QualityAssurerApprovedAt = qualityAssurerApproved ? approvedAt : null;
        }
    }

    // Review tasks can require either one dual-review flag or both flags.
    public bool IsCompletedByApprovals()
    {
        // With neither flag required both approvals are needed; with only the project leader
        // required, ProjectLeaderApproved alone is enough.
        var isProjectLeaderOnly = RequiresProjectLeaderApproval && !RequiresQualityAssurerApproval;
        var isQualityAssurerOnly = RequiresQualityAssurerApproval && !RequiresProjectLeaderApproval;

        // E.g. both required, project leader approved and quality assurer not: (true || false) &&
        // (false || false) gives false.
        return (ProjectLeaderApproved || isQualityAssurerOnly) &&
               (QualityAssurerApproved || isProjectLeaderOnly);
    }
}
