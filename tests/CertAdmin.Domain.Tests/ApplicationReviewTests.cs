/*
 * Tests how an ApplicationSubmission is routed: forwarding from SIC to a head of research and on
 * to project leaders, returning back down that chain, rejection, archiving and restore, transfer
 * to CertAdmin and its undoing, and handoff. Each refused step is checked through Refused. Many
 * tests also read WorkflowVersion to show which calls raise it and that refused calls leave it
 * alone. At, NewSubmission and Refused are shared with the other test classes through using
 * static.
 */
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Tests;

public class ApplicationReviewTests
{
    internal static readonly DateTime At = new(2026, 5, 4, 9, 30, 0);

    /// <summary>
    /// Builds a fresh submission with only the fields shown set and no workflow attached.
    /// </summary>
    internal static ApplicationSubmission NewSubmission(ApprovalTypeId type = ApprovalTypeId.TG) =>
        new() { Id = Guid.NewGuid(), ApprovalTypeId = type, SubmissionNumber = "S-1", PayloadJson = "{}" };

    /// <summary>
    /// Matches only a fragment of the ApplicationWorkflowException message, so wording around the
    /// fragment can change without breaking tests.
    /// </summary>
    internal static void Refused(string message, Action step) =>
        Assert.Contains(message, Assert.Throws<ApplicationWorkflowException>(step).Message);

    [Fact]
    public void RoutesAnApplicationToProjectLeadersAndBackToSic()
    {
        var submission = NewSubmission();
        // The forwarding variant trims the specialist areas but keeps WorkflowVersion at 0. The
        // plain UpdateReviewMetadata below raises it to 1 and turns whitespace-only areas into
        // null.
        submission.UpdateReviewMetadataForForwarding(ApprovalTypeId.PS, "  Fire safety ");
        Assert.Equal((ApprovalTypeId.PS, "Fire safety", 0),
            (submission.ApprovalTypeId, submission.SpecialistAreas, submission.WorkflowVersion));
        submission.UpdateReviewMetadata(ApprovalTypeId.ETA, " ");
        Assert.Equal((ApprovalTypeId.ETA, null, 1),
            (submission.ApprovalTypeId, submission.SpecialistAreas, submission.WorkflowVersion));

        submission.ForwardToHeadOfResearch(10, 1, "Please review", At);
        Assert.Equal((ApplicationStatus.UnderReview, 10, At),
            (submission.Status, submission.AssignedHeadOfResearchId, submission.AssignedAt));
        // The ids [22, 21, 22] collapse to 21 then 22, both for the assignments and for the
        // event's recipients.
        submission.ForwardToProjectLeaders([22, 21, 22], 10, null, At);
        Assert.Equal([21, 22], submission.ProjectLeaderAssignments.Select(a => a.ProjectLeaderId));
        Assert.Equal([21, 22], submission.WorkflowEvents[^1].Recipients.Select(r => r.EmployeeId));
        // A project leader's return drops every project leader assignment and addresses the event
        // to the head of research, employee 10.
        submission.ReturnToHeadOfResearch(22, "Out of scope", At);
        Assert.Empty(submission.ProjectLeaderAssignments);
        Assert.Equal([10], submission.WorkflowEvents[^1].Recipients.Select(r => r.EmployeeId));
        // Version trace: the metadata update made 1, and the four routing steps add one each to
        // reach 5. MarkForwardingSucceeded only stamps LastForwardedAt. Returning to SIC resets
        // the status to Received and clears the head of research and AssignedAt.
        submission.ReturnToSic(10, null, At);
        submission.MarkForwardingSucceeded(At);

        Assert.Equal((ApplicationStatus.Received, null, null, 5, At), (submission.Status,
            submission.AssignedHeadOfResearchId, submission.AssignedAt, submission.WorkflowVersion, submission.LastForwardedAt));
        Assert.Equal(
            [
                ApplicationWorkflowEventType.ForwardedToHeadOfResearch,
                ApplicationWorkflowEventType.ForwardedToProjectLeaders,
                ApplicationWorkflowEventType.ReturnedToHeadOfResearch,
                ApplicationWorkflowEventType.ReturnedToSic,
            ],
            submission.WorkflowEvents.Select(e => e.EventType));
        Assert.Equal(
            [ApplicationWorkflowTargetRole.HeadOfResearch, ApplicationWorkflowTargetRole.ProjectLeader,
                ApplicationWorkflowTargetRole.HeadOfResearch, ApplicationWorkflowTargetRole.Sic],
            submission.WorkflowEvents.Select(e => e.TargetRole));
    }

    [Fact]
    public void OnlyTheAssignedLeadersMoveTheApplication()
    {
        var submission = NewSubmission();
        // This forward and the later ForwardToProjectLeaders each add one, so the final 2 shows
        // that the six refusals changed nothing.
        submission.ForwardToHeadOfResearch(10, 1, null, At);
        Refused("Only the assigned research leader can forward", () => submission.ForwardToProjectLeaders([21], 11, null, At));
        Refused("At least one project leader", () => submission.ForwardToProjectLeaders([], 10, null, At));
        Refused("Only the assigned research leader can return", () => submission.ReturnToSic(11, null, At));
        Refused("not currently in SIC review", () => submission.RejectFromSic(1, "No", At));
        submission.ForwardToProjectLeaders([21], 10, null, At);
        // Only employee 21 was assigned. Once project leaders hold the application, the head of
        // research can neither forward it again nor return it to SIC.
        Refused("Only an assigned project leader", () => submission.ReturnToHeadOfResearch(22, null, At));
        Refused("Only applications in research-leader review can be forwarded", () => submission.ForwardToProjectLeaders([23], 10, null, At));
        Refused("Only applications in research-leader review can be returned", () => submission.ReturnToSic(10, null, At));
        Assert.Equal(2, submission.WorkflowVersion);
    }

    [Fact]
    public void RejectsArchivesOnceAndRestores()
    {
        var submission = NewSubmission();
        // A fresh submission is not rejected. Rejection needs the forward and the return first, to
        // bring the application back to SIC review.
        Refused("Only rejected applications can be archived", () => submission.Archive(1, At));
        submission.ForwardToHeadOfResearch(10, 1, null, At);
        submission.ReturnToSic(10, null, At);
        submission.RejectFromSic(1, "Incomplete", At);
        Assert.Equal((ApplicationStatus.Rejected, "Incomplete"), (submission.Status, submission.RejectionReason));
        Refused("Rejected applications cannot change workflow stage", () => submission.ForwardToHeadOfResearch(10, 1, null, At));

        // A second archive by another employee a day later keeps the first ArchivedAt and actor
        // and adds no event or version. The count is therefore forward 1, return 2, reject 3,
        // archive 4, restore 5.
        submission.Archive(2, At);
        submission.Archive(3, At.AddDays(1));
        Assert.Equal((At, 2), (submission.ArchivedAt, submission.ArchivedByEmployeeId));
        Refused("Archived applications cannot be changed", () => submission.UpdateReviewMetadata(ApprovalTypeId.TG, null));
        submission.Restore(2, At);

        Assert.Null(submission.ArchivedAt);
        Assert.Equal(
            [ApplicationWorkflowEventType.Rejected, ApplicationWorkflowEventType.Archived, ApplicationWorkflowEventType.Restored],
            submission.WorkflowEvents.Skip(2).Select(e => e.EventType));
        Assert.Equal(5, submission.WorkflowVersion);
    }

    [Fact]
    public void TransfersLocksMetadataAndUnlinks()
    {
        var submission = NewSubmission();
        // Transfer trims the note and links approval 99. While that approval stays linked, routing
        // fails on the metadata lock.
        submission.TransferToCertAdmin(1, 99, "  Case 99 ", At);
        Assert.Equal((ApplicationStatus.TransferredToCertAdmin, 99, "Case 99"),
            (submission.Status, submission.ProcessedApprovalId, submission.TransferredApprovalNote));
        Refused("Review metadata is locked", () => submission.ForwardToHeadOfResearch(10, 1, null, At));

        // Unlinking returns the application to UnderReview and clears the approval and the note.
        // Transfer and unlink together raise the version to 2. A second unlink is refused because
        // the status is no longer transferred.
        submission.UnlinkProcessedApproval(1, At);
        Assert.Equal((ApplicationStatus.UnderReview, null, null, 2),
            (submission.Status, submission.ProcessedApprovalId, submission.TransferredApprovalNote, submission.WorkflowVersion));
        Assert.Equal(ApplicationWorkflowEventType.ApprovalUnlinked, submission.WorkflowEvents[^1].EventType);
        Refused("Only transferred applications can unlink", () => submission.UnlinkProcessedApproval(1, At));

        var moved = NewSubmission();
        // With the status set directly and no linked approval, the other refusals appear: the
        // stage check for routing and the missing-approval check for unlinking.
        moved.Status = ApplicationStatus.TransferredToCertAdmin;
        Refused("Transferred applications cannot change workflow stage", () => moved.ForwardToHeadOfResearch(10, 1, null, At));
        Refused("has no linked approval", () => moved.UnlinkProcessedApproval(1, At));
    }

    [Fact]
    public void RoutingStepsAreRefusedOnceAnotherWorkflowOwnsTheApplication()
    {
        var person = PersonApplicationTests.NewPersonSubmission(PersonApplicationTests.Billing);
        var internalReview = NewSubmission();
        // Merely attaching an internal workflow object switches off the generic metadata, archive
        // and restore steps.
        internalReview.InternalWorkflow = new ApplicationInternalWorkflow { ApplicationSubmission = internalReview };

        Refused("Use the person application workflow", () => person.ForwardToHeadOfResearch(10, 1, null, At));
        Refused("unavailable after internal workflow initialization", () => internalReview.UpdateReviewMetadata(ApprovalTypeId.TG, null));
        Refused("Use the person application workflow", () => person.Archive(1, At));
        Refused("Use the person application workflow", () => person.CompleteHandoff(1, 5, null, At));
        Refused("Use the initialized internal workflow", () => internalReview.Archive(1, At));
        Refused("Use the initialized internal workflow", () => internalReview.Restore(1, At));
    }

    [Fact]
    public void CompleteHandoffLinksTheApprovalOfAReviewedApplication()
    {
        var submission = NewSubmission();
        // Handoff of an unrouted submission trims the comment, links approval 77, and writes a
        // single Transferred event carrying the actor and the comment. After that, a second
        // handoff is refused.
        submission.CompleteHandoff(4, 77, " Approved ", At);
        Refused("cannot be handed off", () => submission.CompleteHandoff(4, 78, null, At));

        Assert.Equal((ApplicationStatus.TransferredToCertAdmin, 77, "Approved", 1),
            (submission.Status, submission.ProcessedApprovalId, submission.TransferredApprovalNote, submission.WorkflowVersion));
        var transferred = Assert.Single(submission.WorkflowEvents);
        Assert.Equal((ApplicationWorkflowEventType.Transferred, 4, "Approved"),
            (transferred.EventType, transferred.ActorEmployeeId, transferred.Comment));
    }

    [Theory]
    [InlineData(ApplicationStatus.UnderReview, false)]
    [InlineData(ApplicationStatus.Rejected, false)]
    [InlineData(ApplicationStatus.Received, true)]
    public void CompleteHandoffIsRefusedUnderReviewRejectedOrArchived(ApplicationStatus status, bool archived)
    {
        var submission = NewSubmission();
        // Status and ArchivedAt are set directly, covering under review, rejected, and received
        // but archived. A refused handoff must leave WorkflowVersion at 0.
        submission.Status = status;
        submission.ArchivedAt = archived ? At : null;
        Refused("cannot be handed off", () => submission.CompleteHandoff(4, 77, null, At));
        Assert.Equal(0, submission.WorkflowVersion);
    }
}
