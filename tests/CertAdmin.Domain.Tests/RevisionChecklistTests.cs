/*
 * Tests revision checklists, sections and tasks: single active selection, completion toggling, the
 * not-relevant toggle, reminder timing, approval auditing and activation of the next pending task.
 * NewTask builds an open, holder-assigned task with a due date, so each test varies only the
 * property it studies. Reminder checks use day offsets from the due date.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Domain.Tests;

public class RevisionChecklistTests
{
    private static readonly DateTime Due = new(2026, 6, 10, 12, 0, 0);

    private static RevisionChecklistTask NewTask(int id = 1, string assignedTo = RevisionChecklistTask.HolderAssignee) =>
        new() { Id = id, Owner = "Kari", OwnerEmail = "kari@example.org", AssignedTo = assignedTo, DueDate = Due };

    [Fact]
    public void CompletesAChecklistAndReopensIt()
    {
        RevisionChecklist[] checklists = [new() { Id = 1, Title = "2025" }, new() { Id = 2, Title = "2026" }];
        // ActivateOnly sets IsActive on the given checklist and clears it on the others.
        RevisionChecklist.ActivateOnly(checklists, checklists[1]);
        Assert.Equal([false, true], checklists.Select(c => c.IsActive));

        // Completing records time and user and deactivates the checklist. A second toggle reopens
        // it and clears both values.
        checklists[1].ToggleCompleted(Due, "kari");
        Assert.Equal((Due, "kari", false), (checklists[1].CompletedAt, checklists[1].CompletedBy, checklists[1].IsActive));
        checklists[1].ToggleCompleted(Due.AddDays(1), "ola");
        Assert.Equal((null, null), (checklists[1].CompletedAt, checklists[1].CompletedBy));

        var section = new RevisionChecklistSection { Title = "Documents" };
        section.ToggleNotRelevant();
        Assert.True(section.IsNotRelevant);
        section.ToggleNotRelevant();
        Assert.False(section.IsNotRelevant);
    }

    /// <summary>
    /// Offsets from Due: minus 7, 0 and plus 14 days are due; minus 8, minus 6 and plus 6 are not.
    /// That means a reminder a week before, on the day, and every seven days after.
    /// </summary>
    [Theory]
    [InlineData("2026-06-03", true)]
    [InlineData("2026-06-10", true)]
    [InlineData("2026-06-24", true)]
    [InlineData("2026-06-02", false)]
    [InlineData("2026-06-04", false)]
    [InlineData("2026-06-16", false)]
    public void RemindsAWeekBeforeOnTheDueDateAndWeeklyAfter(string today, bool expected) =>
        Assert.Equal(expected, NewTask().IsReminderDue(DateOnly.Parse(today)));

    [Fact]
    public void RemindsOnlyForOpenHolderTasksOnceADay()
    {
        var today = DateOnly.FromDateTime(Due);
        // Each closer alone must stop an otherwise due reminder. The closers are: internal, not
        // relevant, assigned to someone other than the holder, completed, both approvals given,
        // already reminded today, and no due date.
        Action<RevisionChecklistTask>[] closers =
        [
            task => task.IsInternal = true,
            task => task.ToggleNotRelevant(),
            task => task.AssignedTo = "Prosjektleder",
            task => task.CompletedAt = Due,
            task => task.ApplyApprovals(true, true, Due, "ola"),
            task => task.LastReminderSentOn = today,
            task => task.DueDate = null,
        ];
        foreach (var close in closers)
        {
            var task = NewTask();
            close(task);
            Assert.False(task.IsReminderDue(today));
        }
        Assert.True(NewTask().IsReminderDue(today));
    }

    [Fact]
    public void ReviewApprovalsSetAndClearTheirAuditIdentity()
    {
        var task = NewTask();
        task.ApplyApprovals(true, false, Due, "pl");
        Assert.Equal((true, "pl", Due, null, null), (task.ProjectLeaderApproved, task.ProjectLeaderApprovedBy,
            task.ProjectLeaderApprovedAt, task.QualityAssurerApprovedBy, task.QualityAssurerApprovedAt));
        // Approvals count only when required. With none required the task is not complete even
        // with project-leader approval, and a required approval that is missing keeps it
        // incomplete.
        Assert.False(task.IsCompletedByApprovals());
        task.RequiresProjectLeaderApproval = true;
        Assert.True(task.IsCompletedByApprovals());
        task.RequiresQualityAssurerApproval = true;
        Assert.False(task.IsCompletedByApprovals());

        // Re-approving the project leader keeps the first approver and time. Only the newly given
        // quality-assurer approval is stamped.
        task.ApplyApprovals(true, true, Due.AddDays(1), "qa");
        Assert.Equal(("pl", Due, "qa", Due.AddDays(1)), (task.ProjectLeaderApprovedBy, task.ProjectLeaderApprovedAt,
            task.QualityAssurerApprovedBy, task.QualityAssurerApprovedAt));
        Assert.True(task.IsCompletedByApprovals());
        // Withdrawing project-leader approval clears its user and time, while the quality-assurer
        // audit stays.
        task.ApplyApprovals(false, true, Due, "pl");
        Assert.Equal((false, null, null, "qa"), (task.ProjectLeaderApproved, task.ProjectLeaderApprovedBy,
            task.ProjectLeaderApprovedAt, task.QualityAssurerApprovedBy));
        task.RequiresProjectLeaderApproval = false;
        Assert.True(task.IsCompletedByApprovals());
    }

    [Fact]
    public void ActivatesOneTaskAtATime()
    {
        RevisionChecklistTask[] tasks = [NewTask(1, "Prosjektleder"), NewTask(2), NewTask(3), NewTask(4)];
        tasks[1].ApplyApprovals(true, true, Due, "ola");
        RevisionChecklistTask.ActivateOnly(tasks, tasks[3]);
        Assert.Equal([false, false, false, true], tasks.Select(t => t.IsActive));

        // Among holder tasks, the first is already approved, so the third becomes active and the
        // previously active fourth is deactivated.
        RevisionChecklistTask.ActivateFirstPendingAssigneeTask(tasks, RevisionChecklistTask.HolderAssignee);
        Assert.Equal([false, false, true, false], tasks.Select(t => t.IsActive));
        // No task is pending for that assignee, so all tasks end up inactive.
        RevisionChecklistTask.ActivateFirstPendingAssigneeTask(tasks, "Kvalitetssikrer");
        Assert.All(tasks, t => Assert.False(t.IsActive));
    }
}
