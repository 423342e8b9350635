/*
 * Tests the internal review workflow attached to a submission: intake, the start of assessment,
 * the recommendation gate, the handoff gate, invalidating a recommendation, and the refusal of
 * every step once the application is terminal. NewWorkflow links workflow and submission in both
 * directions, because the checks read the submission's assignments and status. ReadyForHandoff
 * builds a state that passes ValidateHandoff(7, 3, true), and single fields are then broken from
 * there.
 */
using System.Text.Json;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using static CertAdmin.Domain.Tests.ApplicationReviewTests;

namespace CertAdmin.Domain.Tests;

public class InternalWorkflowTests
{
    private static ApplicationInternalWorkflow NewWorkflow(out ApplicationSubmission submission)
    {
        submission = NewSubmission();
        submission.InternalWorkflow = new ApplicationInternalWorkflow
        {
            ApplicationSubmissionId = submission.Id,
            ApplicationSubmission = submission,
        };
        return submission.InternalWorkflow;
    }

    private static ApplicationInternalWorkflow ReadyForHandoff(
        out ApplicationSubmissionProjectLeaderAssignment assignment,
        out ApplicationResearchRecommendation recommendation)
    {
        // Stage, reviewed data version 2 and evidence revision 3 are set directly. They match the
        // recommendation, whose included revision ids list the one submitted revision.
        var workflow = NewWorkflow(out var submission);
        workflow.Stage = ApplicationInternalWorkflowStage.SicDecision;
        workflow.ReviewedDataVersion = 2;
        workflow.EvidenceRevision = 3;
        assignment = new ApplicationSubmissionProjectLeaderAssignment { ProjectLeaderId = 21, IsRequired = true };
        submission.ProjectLeaderAssignments.Add(assignment);
        var revision = assignment.Submit(0, 21, ApplicationAssessmentOutcome.Recommended, "Fits", null, null, At);
        recommendation = new ApplicationResearchRecommendation
        {
            Id = 7,
            Outcome = ApplicationResearchRecommendationOutcome.ProceedWithConditions,
            ReviewedDataVersion = 2,
            EvidenceRevision = 3,
            IncludedAssessmentRevisionIds = JsonSerializer.Serialize(new[] { revision.Id }),
        };
        // Id 7 and evidence revision 3 are the values callers pass to ValidateHandoff as what they
        // saw.
        workflow.CurrentRecommendationId = recommendation.Id;
        workflow.CurrentRecommendation = recommendation;
        return workflow;
    }

    [Fact]
    public void ReviewsAnApplicationFromIntakeToHandoff()
    {
        var workflow = NewWorkflow(out var submission);
        // Intake with leader 10 moves the workflow to AssessmentPlanning and sets
        // ReviewedDataVersion to 1. An open Assessment task then lets BeginAssessment move it to
        // TechnicalAssessment.
        workflow.CompleteIntake(10, At);
        Assert.Equal((ApplicationInternalWorkflowStage.AssessmentPlanning, 1), (workflow.Stage, workflow.ReviewedDataVersion));
        workflow.Tasks.Add(new ApplicationWorkflowTask { Type = ApplicationWorkflowTaskType.Assessment, State = ApplicationWorkflowTaskState.Open });
        workflow.BeginAssessment();
        Assert.Equal(ApplicationInternalWorkflowStage.TechnicalAssessment, workflow.Stage);

        var assignment = new ApplicationSubmissionProjectLeaderAssignment
        {
            ProjectLeaderId = 21, IsRequired = true, AssessmentState = ApplicationAssessmentState.Assigned,
        };
        submission.ProjectLeaderAssignments.Add(assignment);
        var revision = assignment.Submit(0, 21, ApplicationAssessmentOutcome.Recommended, "Fits", null, null, At);
        // Passes because the only required assignment is submitted; an Assigned assessment accepts
        // Submit directly.
        workflow.ValidateRecommendation();

        workflow.Stage = ApplicationInternalWorkflowStage.SicDecision;
        var recommendation = new ApplicationResearchRecommendation
        {
            Id = 1,
            Outcome = ApplicationResearchRecommendationOutcome.Proceed,
            ReviewedDataVersion = workflow.ReviewedDataVersion,
            IncludedAssessmentRevisionIds = $"[\"{revision.Id}\"]",
        };
        workflow.CurrentRecommendationId = recommendation.Id;
        workflow.CurrentRecommendation = recommendation;
        // A plain Proceed outcome needs no acknowledged conditions. The caller passes evidence
        // revision 0 for a workflow whose EvidenceRevision was never set.
        workflow.ValidateHandoff(1, 0, conditionsAcknowledged: false);
        submission.CompleteHandoff(3, 99, null, At);

        Assert.Equal((ApplicationStatus.TransferredToCertAdmin, 99), (submission.Status, submission.ProcessedApprovalId));
    }

    [Fact]
    public void IntakeNeedsALeaderAndAssessmentAnOpenAssessmentTask()
    {
        var workflow = NewWorkflow(out _);
        // Leader 0 is refused and nothing changes. BeginAssessment needs an open Assessment task,
        // so a completed one plus an open Planning task is not enough.
        Refused("eligible research leader", () => workflow.CompleteIntake(0, At));
        Assert.Equal((ApplicationInternalWorkflowStage.Intake, 0), (workflow.Stage, workflow.ReviewedDataVersion));

        workflow.Tasks.Add(new ApplicationWorkflowTask { Type = ApplicationWorkflowTaskType.Assessment, State = ApplicationWorkflowTaskState.Completed });
        workflow.Tasks.Add(new ApplicationWorkflowTask { Type = ApplicationWorkflowTaskType.Planning, State = ApplicationWorkflowTaskState.Open });
        Refused("At least one assessment assignment", workflow.BeginAssessment);
        Assert.Equal(ApplicationInternalWorkflowStage.Intake, workflow.Stage);
    }

    [Fact]
    public void RecommendationNeedsRequiredSubmittedAndSettledOptionalAssessments()
    {
        var workflow = NewWorkflow(out var submission);
        var optional = new ApplicationSubmissionProjectLeaderAssignment { AssessmentState = ApplicationAssessmentState.Accepted };
        var required = new ApplicationSubmissionProjectLeaderAssignment { IsRequired = true, AssessmentState = ApplicationAssessmentState.InProgress };
        // The gate needs at least one required assignment, every required one Submitted, and every
        // optional one settled. Accepted, Assigned and ClarificationRequested optional assessments
        // are refused, while Cancelled passes. A cancelled required assignment no longer counts as
        // required.
        Refused("At least one required", workflow.ValidateRecommendation);
        submission.ProjectLeaderAssignments.Add(optional);
        Refused("At least one required", workflow.ValidateRecommendation);
        submission.ProjectLeaderAssignments.Add(required);
        Refused("All required assessments must be submitted", workflow.ValidateRecommendation);

        required.AssessmentState = ApplicationAssessmentState.Submitted;
        foreach (var state in new[] { ApplicationAssessmentState.Accepted, ApplicationAssessmentState.Assigned, ApplicationAssessmentState.ClarificationRequested })
        {
            optional.AssessmentState = state;
            Refused("Optional assessments must be", workflow.ValidateRecommendation);
        }

        optional.AssessmentState = ApplicationAssessmentState.Cancelled;
        workflow.ValidateRecommendation();
        required.AssessmentState = ApplicationAssessmentState.Cancelled;
        Refused("At least one required", workflow.ValidateRecommendation);
    }

    [Fact]
    public void HandoffChecksRunInOrder()
    {
        var workflow = ReadyForHandoff(out var assignment, out var recommendation);
        // Open, accepted and cancelled follow-ups do not block handoff; the Sent one added later
        // does.
        foreach (var state in new[] { ApplicationInternalFollowUpState.Open, ApplicationInternalFollowUpState.Accepted, ApplicationInternalFollowUpState.Cancelled })
            workflow.FollowUps.Add(new ApplicationInternalFollowUp { State = state });
        workflow.ValidateHandoff(7, 3, conditionsAcknowledged: true);

        // Breaks accumulate, and each call passes conditionsAcknowledged false. Each expected
        // message therefore shows its check being reported ahead of the problems already
        // introduced by the earlier entries.
        var breaks = new (Action Break, string Message)[]
        {
            (() => { }, "conditions must be acknowledged"),
            (() => recommendation.Outcome = ApplicationResearchRecommendationOutcome.NeedsInformation, "Only a proceeding"),
            (() => workflow.EvidenceRevision = 4, "recommendation evidence has changed"),
            (() =>
            {
                // A Submitted assessment refuses edits, so it is reopened first. The resubmit
                // passes version 1 and creates a revision that the recommendation does not list.
                assignment.AssessmentState = ApplicationAssessmentState.InProgress;
                assignment.Submit(1, 21, ApplicationAssessmentOutcome.Recommended, "Revised", null, null, At);
            }, "submitted assessment evidence has changed"),
            (() => workflow.FollowUps.Add(new ApplicationInternalFollowUp { State = ApplicationInternalFollowUpState.Sent }), "Outstanding information"),
            (() => assignment.IsRequired = false, "At least one required"),
            (() => workflow.ReviewedDataVersion++, "reviewed intake or workflow stage"),
            (() => recommendation.IsSuperseded = true, "no longer valid"),
        };
        foreach (var (breakRule, message) in breaks)
        {
            breakRule();
            Refused(message, () => workflow.ValidateHandoff(7, 3, conditionsAcknowledged: false));
        }
    }

    [Fact]
    public void HandoffRefusesACallerThatSawAnotherRecommendation()
    {
        var workflow = ReadyForHandoff(out _, out _);
        // The caller's own recommendation id and evidence revision are checked as well: 8 against
        // the current 7, and 2 against 3.
        Refused("no longer valid", () => workflow.ValidateHandoff(8, 3, true));
        Refused("recommendation evidence has changed", () => workflow.ValidateHandoff(7, 2, true));
    }

    [Fact]
    public void AnInvalidatedRecommendationCannotBeHandedOff()
    {
        var workflow = ReadyForHandoff(out _, out var recommendation);
        // Invalidating flags the recommendation and clears both the id and the navigation, so a
        // caller still holding id 7 is refused.
        workflow.InvalidateRecommendation();

        Assert.True(recommendation.IsInvalidated);
        Assert.Equal((null, null), (workflow.CurrentRecommendationId, workflow.CurrentRecommendation));
        Refused("no longer valid", () => workflow.ValidateHandoff(7, 3, true));
    }

    [Theory]
    [InlineData(ApplicationStatus.Approved, false)]
    [InlineData(ApplicationStatus.Closed, false)]
    [InlineData(ApplicationStatus.UnderReview, true)]
    public void TerminalApplicationsRefuseEveryCheckedStep(ApplicationStatus status, bool archived)
    {
        var workflow = ReadyForHandoff(out _, out _);
        // The open Assessment task meets BeginAssessment's task rule. The cases are approved,
        // closed, or archived while under review.
        workflow.Tasks.Add(new ApplicationWorkflowTask { Type = ApplicationWorkflowTaskType.Assessment, State = ApplicationWorkflowTaskState.Open });
        workflow.ApplicationSubmission.Status = status;
        workflow.ApplicationSubmission.ArchivedAt = archived ? At : null;

        Refused("Terminal applications", () => workflow.CompleteIntake(10, At));
        Refused("Terminal applications", workflow.BeginAssessment);
        Refused("Terminal applications", workflow.ValidateRecommendation);
        Refused("Terminal applications", () => workflow.ValidateHandoff(7, 3, true));
        // Refused steps leave the stage and ReviewedDataVersion as ReadyForHandoff set them.
        Assert.Equal((ApplicationInternalWorkflowStage.SicDecision, 2), (workflow.Stage, workflow.ReviewedDataVersion));
    }
}
