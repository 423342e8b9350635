/*
 * Tests ProductApproval's revision-portfolio setters, routing, duplicate status propagation,
 * valid-to extension capture and basic settings. Each portfolio setter returns a
 * ProductApprovalRevisionPortfolioChange. The result is None when the stored value does not
 * change, LocalOnly for the comment and for some routing changes, and SearchSynchronized for the
 * dates, intent, officer, quality assurer and the other routing changes. Status propagation is
 * captured before the main approval's status is written and is applied to a duplicate afterwards.
 * Valid-to extensions are captured as a change value and turned into a history record.
 */
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using static CertAdmin.Domain.Tests.ApplicationReviewTests;
using Change = CertAdmin.Domain.Model.ProductApprovalRevisionPortfolioChange;

namespace CertAdmin.Domain.Tests;

public class ProductApprovalTests
{
    [Fact]
    public void EditsTheRevisionPortfolio()
    {
        var approval = new ProductApproval();
        // Dates are kept by date part only: 14:00 and then 9:00 on the same day gives None, and
        // the stored values read back at midnight.
        Assert.Equal(Change.SearchSynchronized, approval.SetRevisionPortfolioRenewalSentDate(new DateTime(2026, 1, 5, 14, 0, 0)));
        Assert.Equal(Change.None, approval.SetRevisionPortfolioRenewalSentDate(new DateTime(2026, 1, 5, 9, 0, 0)));
        Assert.Equal(Change.SearchSynchronized, approval.SetRevisionPortfolioRenewalReceivedDate(new DateTime(2026, 2, 1, 8, 0, 0)));
        Assert.Equal(Change.None, approval.SetRevisionPortfolioRenewalReceivedDate(new DateTime(2026, 2, 1)));
        Assert.Equal((new DateTime(2026, 1, 5), new DateTime(2026, 2, 1)), (approval.RenewalSentDate, approval.RenewalRecvDate));

        Assert.Equal(Change.SearchSynchronized, approval.SetRevisionPortfolioRenewalIntent(RenewalIntent.WillRenew));
        Assert.Equal(Change.None, approval.SetRevisionPortfolioRenewalIntent(RenewalIntent.WillRenew));
        // The comment is trimmed before it is compared, so "  Awaiting answer " and "Awaiting
        // answer" are the same. A whitespace-only comment is stored as null.
        Assert.Equal(Change.LocalOnly, approval.SetRevisionPortfolioComment("  Awaiting answer "));
        Assert.Equal(Change.None, approval.SetRevisionPortfolioComment("Awaiting answer"));
        Assert.Equal("Awaiting answer", approval.RevisionPortfolioComment);
        Assert.Equal(Change.LocalOnly, approval.SetRevisionPortfolioComment(" "));
        Assert.Null(approval.RevisionPortfolioComment);
        Assert.Equal(Change.SearchSynchronized, approval.SetRevisionOfficer(3));
        Assert.Equal(Change.None, approval.SetRevisionOfficer(3));
        Assert.Equal(Change.SearchSynchronized, approval.SetQualityAssurer(4));
        Assert.Equal(Change.None, approval.SetQualityAssurer(4));
        Assert.Equal((RenewalIntent.WillRenew, 3, 4), (approval.RenewalIntent, approval.RevisionOfficerId, approval.QualityAssurerId));

        // Combine returns the higher of the two results in the order None, LocalOnly,
        // SearchSynchronized, as these two cases check.
        Assert.Equal(Change.LocalOnly, Change.None.Combine(Change.LocalOnly));
        Assert.Equal(Change.SearchSynchronized, Change.LocalOnly.Combine(Change.SearchSynchronized));
    }

    [Fact]
    public void RoutesTheRevisionPortfolio()
    {
        // Starts with head of research 10, both as an id and as a loaded Employee, so that
        // clearing both can be observed.
        var approval = new ProductApproval { HeadOfResearchId = 10, HeadOfResearch = new Employee { Id = 10 } };
        // Excluded keeps the head of research, stores the reason trimmed and returns LocalOnly.
        Assert.Equal(Change.LocalOnly, approval.SetRevisionPortfolioRouting(RevisionPortfolioRoutingMode.Excluded, " Abroad "));
        Assert.Equal((RevisionPortfolioRoutingMode.Excluded, "Abroad", 10),
            (approval.RevisionPortfolioRoutingMode, approval.RevisionPortfolioRoutingReason, approval.HeadOfResearchId));
        // DirectAssigneesOnly clears both the head-of-research id and the navigation, and returns
        // SearchSynchronized.
        Assert.Equal(Change.SearchSynchronized, approval.SetRevisionPortfolioRouting(RevisionPortfolioRoutingMode.DirectAssigneesOnly, "Small"));
        Assert.Equal((null, null), (approval.HeadOfResearchId, approval.HeadOfResearch));
        // "Small " trims to the stored "Small", so nothing changes.
        Assert.Equal(Change.None, approval.SetRevisionPortfolioRouting(RevisionPortfolioRoutingMode.DirectAssigneesOnly, "Small "));

        // Assigning a head of research switches the mode back to Automatic and drops the reason.
        Assert.Equal(Change.SearchSynchronized, approval.SetHeadOfResearch(11));
        Assert.Equal((RevisionPortfolioRoutingMode.Automatic, null, 11),
            (approval.RevisionPortfolioRoutingMode, approval.RevisionPortfolioRoutingReason, approval.HeadOfResearchId));
        Assert.Equal(Change.None, approval.SetHeadOfResearch(11));

        // Excluded needs a non-blank reason of at most 500 characters. An undefined mode value
        // throws ArgumentOutOfRangeException.
        Assert.Throws<ArgumentException>(() => approval.SetRevisionPortfolioRouting(RevisionPortfolioRoutingMode.Excluded, " "));
        Assert.Throws<ArgumentException>(() => approval.SetRevisionPortfolioRouting(RevisionPortfolioRoutingMode.Excluded, new string('x', 501)));
        Assert.Throws<ArgumentOutOfRangeException>(() => approval.SetRevisionPortfolioRouting((RevisionPortfolioRoutingMode)9, "Why"));
        // Exactly 500 characters is accepted, which is the upper bound.
        Assert.Equal(Change.LocalOnly, approval.SetRevisionPortfolioRouting(RevisionPortfolioRoutingMode.Excluded, new string('x', 500)));
        // Automatic ignores the supplied reason and stores null.
        Assert.Equal(Change.LocalOnly, approval.SetRevisionPortfolioRouting(RevisionPortfolioRoutingMode.Automatic, "Ignored"));
        Assert.Null(approval.RevisionPortfolioRoutingReason);
    }

    /// <summary>
    /// Columns: current status, current revision flag, requested status (null keeps the current
    /// one), requested revision flag, and expected duplicate status. Only row one copies its status
    /// (1 to 3); a change to 1, no change (3 to 3) and a null request all leave the duplicate at 5.
    /// </summary>
    [Theory]
    [InlineData(1, false, 3, true, 3)]
    [InlineData(3, true, 1, false, 5)]
    [InlineData(3, false, 3, true, 5)]
    [InlineData(3, true, null, false, 5)]
    public void DuplicatesFollowAStatusChangeExceptToValid(
        int currentStatusId, bool currentUnderRevision, int? requestedStatusId, bool underRevision, int duplicateStatusId)
    {
        var main = new ProductApproval { ApprovalStatusId = currentStatusId, UnderRevision = currentUnderRevision };
        // The duplicate starts with the opposite revision flag, so the check below shows the flag
        // is always copied, even when the status is not.
        var duplicate = new ProductApproval { ApprovalStatusId = 5, UnderRevision = !underRevision };

        // Capture happens before the main approval is updated, so it sees the old status.
        var propagation = main.CaptureStatusPropagation(requestedStatusId, underRevision);
        main.SetProductApprovalStatusDetails(requestedStatusId ?? currentStatusId, "kari", At, "Checked", underRevision);
        duplicate.ApplyDuplicateStatusPropagation(propagation);

        Assert.Equal((requestedStatusId ?? currentStatusId, "kari", At, "Checked", underRevision),
            (main.ApprovalStatusId, main.StatusChangedBy, main.StatusDate, main.StatusComment, main.UnderRevision));
        Assert.Equal((duplicateStatusId, underRevision), (duplicate.ApprovalStatusId, duplicate.UnderRevision));
    }

    [Fact]
    public void RecordsAValidToExtensionUnderRevision()
    {
        var approval = new ProductApproval { Id = 4, ValidToDate = new DateTime(2026, 6, 1, 13, 0, 0) };
        // ValidTo is moved a year later while under revision, which counts as an extension.
        var change = approval.CaptureValidToExtension(new DateTime(2027, 6, 1, 8, 0, 0), isUnderRevisionAfterUpdate: true);
        // The history stores date parts only. The 10:00 date, the old 13:00 valid-to and the new
        // 08:00 valid-to all become midnight values.
        var history = ProductApprovalValidToExtensionHistory.Create(4, change, new DateTime(2025, 6, 1, 10, 0, 0), At, 7);

        Assert.Equal(new ProductApprovalValidToExtensionHistory(
            4, new DateTime(2025, 6, 1), new DateTime(2026, 6, 1), new DateTime(2027, 6, 1), At, 7), history);
        var none = ProductApprovalValidToExtensionChange.None;
        // None results when the approval is not under revision after the update, when only the
        // time moves on the same day, when the new date is null, or when there was no previous
        // valid-to.
        Assert.Equal(none, approval.CaptureValidToExtension(new DateTime(2027, 6, 1), isUnderRevisionAfterUpdate: false));
        Assert.Equal(none, approval.CaptureValidToExtension(new DateTime(2026, 6, 1, 23, 0, 0), true));
        Assert.Equal(none, approval.CaptureValidToExtension(null, true));
        Assert.Equal(none, new ProductApproval().CaptureValidToExtension(new DateTime(2027, 6, 1), true));
        // Creating history from None throws.
        Assert.Throws<ArgumentException>(() => ProductApprovalValidToExtensionHistory.Create(4, none, At, At, 7));
    }

    [Fact]
    public void ChangesProductApprovalSettings()
    {
        var approval = new ProductApproval();
        approval.SetInspectionFrequency(2);
        approval.SetControlFrequency(3);
        approval.SetApprovalType(ApprovalTypeId.ETA);
        approval.AssignControlProject(8);
        Assert.Equal((2, 3, ApprovalTypeId.ETA, 8),
            (approval.InspectionFrequencyId, approval.ControlFrequencyId, approval.ApprovalTypeId, approval.ControlProjectId));
        approval.ClearControlProject();
        Assert.Null(approval.ControlProjectId);

        // Zero or negative frequency ids, ApprovalTypeId.None and undefined type values throw, and
        // the earlier values stay unchanged.
        Assert.Throws<ArgumentOutOfRangeException>(() => approval.SetInspectionFrequency(0));
        Assert.Throws<ArgumentOutOfRangeException>(() => approval.SetControlFrequency(-1));
        Assert.Throws<ArgumentOutOfRangeException>(() => approval.SetApprovalType(ApprovalTypeId.None));
        Assert.Throws<ArgumentOutOfRangeException>(() => approval.SetApprovalType((ApprovalTypeId)99));
        Assert.Equal((2, 3, ApprovalTypeId.ETA), (approval.InspectionFrequencyId, approval.ControlFrequencyId, approval.ApprovalTypeId));
    }
}
