/*
 * Tests the assessment a project leader keeps on an assignment: drafting, submitting numbered
 * revisions, clarification requests, and the expected-version check carried by the first argument
 * of each step.
 */
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using static CertAdmin.Domain.Tests.ApplicationReviewTests;

namespace CertAdmin.Domain.Tests;

public class AssessmentTests
{
    [Fact]
    public void ProjectLeaderDraftsSubmitsAndRevisesAnAssessment()
    {
        var assignment = new ApplicationSubmissionProjectLeaderAssignment { ProjectLeaderId = 21, AssessmentId = Guid.NewGuid() };
        // Each successful step must be given the current AssessmentVersion and raises it by one.
        // The draft takes it from 0 to 1, and the submit below from 1 to 2.
        assignment.SaveDraft(0, "Draft", "None yet");
        Assert.Equal((ApplicationAssessmentState.InProgress, "Draft", 1),
            (assignment.AssessmentState, assignment.DraftRationale, assignment.AssessmentVersion));

        Guid[] evidence = [Guid.NewGuid(), Guid.NewGuid()];
        // Submitting trims the rationale and conditions, stores the evidence ids as a JSON array,
        // marks the assignment Submitted and clears the draft.
        var first = assignment.Submit(1, 21, ApplicationAssessmentOutcome.RecommendedWithConditions, " Fits ", " Label it ", evidence, At);
        Assert.Equal((1, "Fits", "Label it", 21, assignment.AssessmentId),
            (first.Revision, first.Rationale, first.Conditions, first.ProjectLeaderId, first.AssessmentId));
        Assert.Equal(evidence, System.Text.Json.JsonSerializer.Deserialize<Guid[]>(first.EvidenceReferences));
        Assert.Equal((ApplicationAssessmentState.Submitted, null, 2),
            (assignment.AssessmentState, assignment.DraftRationale, assignment.AssessmentVersion));
        Refused("cannot be edited", () => assignment.SaveDraft(2, "More", null));

        // The assessment is reopened by setting its state directly. The second submit gets
        // revision 2 and keeps null evidence as null, and both revisions stay in order.
        assignment.AssessmentState = ApplicationAssessmentState.InProgress;
        var second = assignment.Submit(2, 21, ApplicationAssessmentOutcome.Recommended, "Still fits", null, null, At);
        Assert.Equal((2, null), (second.Revision, second.EvidenceReferences));
        Assert.Equal([first, second], assignment.AssessmentSubmissions);
    }

    [Fact]
    public void SubmitNeedsARationaleAndConditionsWhenConditional()
    {
        var assignment = new ApplicationSubmissionProjectLeaderAssignment();
        // A whitespace rationale is refused, and a conditional outcome also needs non-empty
        // conditions. No revision is recorded.
        Refused("rationale is required", () => assignment.Submit(0, 21, ApplicationAssessmentOutcome.Recommended, " ", null, null, At));
        Refused("Conditions are required", () =>
            assignment.Submit(0, 21, ApplicationAssessmentOutcome.RecommendedWithConditions, "Fits", "", null, At));
        Assert.Empty(assignment.AssessmentSubmissions);
    }

    [Fact]
    public void AStaleVersionIsRefused()
    {
        var assignment = new ApplicationSubmissionProjectLeaderAssignment();
        // The advance takes the version from 0 to 1, so every step passing 0 is refused and none
        // of them moves it further.
        assignment.AdvanceAssessmentVersion(0);
        Refused("has changed", () => assignment.SaveDraft(0, "Draft", null));
        Refused("has changed", () => assignment.Submit(0, 21, ApplicationAssessmentOutcome.Recommended, "Fits", null, null, At));
        Refused("has changed", () => assignment.RequestClarification(0, "Why?", At));
        Refused("has changed", () => assignment.AdvanceAssessmentVersion(0));
        Assert.Equal(1, assignment.AssessmentVersion);
    }

    [Theory]
    [InlineData(ApplicationAssessmentState.Submitted)]
    [InlineData(ApplicationAssessmentState.Cancelled)]
    [InlineData(ApplicationAssessmentState.Cleared)]
    public void AClosedAssessmentCannotBeEdited(ApplicationAssessmentState state)
    {
        // Submitted, cancelled and cleared assessments refuse every editing step.
        var assignment = new ApplicationSubmissionProjectLeaderAssignment { AssessmentState = state };
        Refused("cannot be edited", () => assignment.SaveDraft(0, "Draft", null));
        Refused("cannot be edited", () => assignment.Submit(0, 21, ApplicationAssessmentOutcome.Recommended, "Fits", null, null, At));
        Refused("cannot be edited", () => assignment.RequestClarification(0, "Why?", At));
    }

    [Fact]
    public void ClarificationIsRequestedAndResolvedWithOrWithoutResuming()
    {
        var assignment = new ApplicationSubmissionProjectLeaderAssignment();
        // Resolving needs an open clarification and a non-null resolution. A whitespace question
        // is refused, and a valid one is stored trimmed.
        Refused("no open clarification", () => assignment.ResolveClarification(0, "Answered", true));
        Refused("question is required", () => assignment.RequestClarification(0, " ", At));
        assignment.RequestClarification(0, " Which standard? ", At);
        Assert.Equal((ApplicationAssessmentState.ClarificationRequested, "Which standard?", At, 1),
            (assignment.AssessmentState, assignment.ClarificationQuestion, assignment.ClarificationRequestedAt, assignment.AssessmentVersion));
        Refused("resolution is required", () => assignment.ResolveClarification(1, null, true));

        // Resolving without resume clears the question and its time but leaves the state
        // ClarificationRequested at version 2. Resolving again with resume returns it to
        // InProgress at version 3.
        assignment.ResolveClarification(1, "EN 13501", resume: false);
        Assert.Equal((ApplicationAssessmentState.ClarificationRequested, null, null, 2),
            (assignment.AssessmentState, assignment.ClarificationQuestion, assignment.ClarificationRequestedAt, assignment.AssessmentVersion));
        assignment.ResolveClarification(2, "EN 13501", resume: true);
        Assert.Equal((ApplicationAssessmentState.InProgress, 3), (assignment.AssessmentState, assignment.AssessmentVersion));
    }
}
