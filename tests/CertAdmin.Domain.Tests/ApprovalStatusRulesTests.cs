/*
 * Tests the status-id checks in ApprovalStatusRules and its date rules for validity, expiry,
 * renewal and contract follow-up. It then checks that each query expression selects the same rows
 * as its bool counterpart. AsOf falls a month before Cutoff at mid-afternoon, while Cutoff is at
 * noon. This lets the cases show which rules compare dates alone and which compare full times.
 */
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Tests;

public class ApprovalStatusRulesTests
{
    private static readonly DateTime AsOf = new(2026, 3, 10, 15, 0, 0);
    private static readonly DateTime Cutoff = new(2026, 4, 10, 12, 0, 0);

    /// <summary>
    /// Turns a test-data string into a nullable DateTime, so theory rows can pass null.
    /// </summary>
    private static DateTime? Date(string? value) => value is null ? null : DateTime.Parse(value);

    [Fact]
    public void StatusChecksAgreeWithTheirIdLists()
    {
        Assert.True(ApprovalStatusRules.IsValidStatus(1));
        Assert.False(ApprovalStatusRules.IsValidStatus(3));
        Assert.True(ApprovalStatusRules.IsInvalidStatus(2));
        Assert.False(ApprovalStatusRules.IsInvalidStatus(1));
        Assert.False(ApprovalStatusRules.IsUnderWorkStatus(4));
        Assert.All(ApprovalStatusRules.ValidStatusIds, id => Assert.True(ApprovalStatusRules.IsValidStatus(id)));
        Assert.All(ApprovalStatusRules.InvalidStatusIds, id => Assert.True(ApprovalStatusRules.IsInvalidStatus(id)));
        Assert.All(ApprovalStatusRules.UnderWorkStatusIds, id => Assert.True(ApprovalStatusRules.IsUnderWorkStatus(id)));
    }

    /// <summary>
    /// AsOf is cut to its date, so a ValidTo at midnight of that day still counts while one a
    /// minute before midnight does not. Null means no end.
    /// </summary>
    [Theory]
    [InlineData(null, true)]
    [InlineData("2026-03-10", true)]
    [InlineData("2026-03-09T23:59", false)]
    public void HasCurrentValidToDateTreatsNullAsOpenEndedAndTruncatesAsOf(string? validTo, bool expected) =>
        Assert.Equal(expected, ApprovalStatusRules.HasCurrentValidToDate(Date(validTo), AsOf));

    /// <summary>
    /// Both ends are inclusive by date. A ValidTo on AsOf's day or at midnight of Cutoff's day
    /// qualifies, but one a second later on Cutoff's day does not, even though Cutoff itself is at
    /// noon. A revocation, status 3 or a missing ValidTo excludes the row.
    /// </summary>
    [Theory]
    [InlineData(1, false, "2026-03-10", true)]
    [InlineData(1, false, "2026-04-10", true)]
    [InlineData(1, false, "2026-04-10T00:00:01", false)]
    [InlineData(1, false, "2026-03-09T23:59", false)]
    [InlineData(1, true, "2026-03-20", false)]
    [InlineData(3, false, "2026-03-20", false)]
    [InlineData(1, false, null, false)]
    public void IsExpiringWithinIsInclusiveByDate(int statusId, bool revoked, string? validTo, bool expected) =>
        Assert.Equal(expected, ApprovalStatusRules.IsExpiringWithin(
            statusId, revoked ? AsOf : null, Date(validTo), AsOf, Cutoff));

    /// <summary>
    /// Unlike expiry, the sent time is compared with Cutoff's full time: exactly noon is pending,
    /// one second later is not. Statuses 1 and 3 qualify and 2 does not. A received date clears the
    /// pending state, and a missing sent date is never pending.
    /// </summary>
    [Theory]
    [InlineData(1, "2026-04-10T12:00", null, true)]
    [InlineData(3, "2026-01-01", null, true)]
    [InlineData(1, "2026-04-10T12:00:01", null, false)]
    [InlineData(2, "2026-01-01", null, false)]
    [InlineData(1, "2026-01-01", "2026-02-01", false)]
    [InlineData(1, null, null, false)]
    public void RenewalAndContractPendingCompareTheSentTimeWithTheCutoff(
        int statusId, string? sent, string? received, bool expected)
    {
        Assert.Equal(expected, ApprovalStatusRules.IsRenewalPending(statusId, Date(sent), Date(received), Cutoff));
        Assert.Equal(expected, ApprovalStatusRules.IsContractPending(statusId, Date(sent), Date(received), Cutoff));
    }

    [Fact]
    public void QueryExpressionsSelectTheRowsThatTheBoolFormsSelect()
    {
        string?[] dates = [null, "2026-01-01", "2026-03-09T23:59", "2026-03-10", "2026-04-10",
            "2026-04-10T00:00:01", "2026-04-10T12:00", "2026-04-10T12:00:01", "2026-05-01"];
        // Three statuses times nine dates times two closed flags give 54 rows. Each row's date
        // fills every date column, and the closed flag sets the revocation and both received dates
        // together.
        var rows = (
            from statusId in new[] { 1, 2, 3 }
            from date in dates
            from closed in new[] { false, true }
            select new ProductApproval
            {
                ApprovalStatusId = statusId,
                ValidToDate = Date(date),
                RenewalSentDate = Date(date),
                ContractSentDate = Date(date),
                RevocedDate = closed ? AsOf : null,
                RenewalRecvDate = closed ? AsOf : null,
                ContractReceivedDate = closed ? AsOf : null,
            }).ToList();
        IQueryable<ProductApproval> products = rows.AsQueryable();
        // Covariance lets the ProductApproval query stand where an Approval query is expected,
        // which the shared expressions need.
        IQueryable<Approval> approvals = products;

        AssertSame(
            rows.Where(a => ApprovalStatusRules.HasCurrentValidToDate(a.ValidToDate, AsOf)),
            approvals.Where(ApprovalStatusRules.HasCurrentValidToDateExpression(AsOf)));
        AssertSame(
            rows.Where(a => ApprovalStatusRules.IsExpiringWithin(a.ApprovalStatusId, a.RevocedDate, a.ValidToDate, AsOf, Cutoff)),
            products.Where(ApprovalStatusRules.ProductApprovalExpiringWithinExpression(AsOf, Cutoff)));
        AssertSame(
            rows.Where(a => ApprovalStatusRules.IsRenewalPending(a.ApprovalStatusId, a.RenewalSentDate, a.RenewalRecvDate, Cutoff)),
            approvals.Where(ApprovalStatusRules.RenewalPendingExpression(Cutoff)));
        AssertSame(
            rows.Where(a => ApprovalStatusRules.IsContractPending(a.ApprovalStatusId, a.ContractSentDate, a.ContractReceivedDate, Cutoff)),
            products.Where(ApprovalStatusRules.ContractPendingExpression(Cutoff)));

        // Requires the same rows in the same order. It also requires that some but not all rows
        // match, so an expression that filters nothing or everything fails.
        void AssertSame(IEnumerable<Approval> expected, IQueryable<Approval> actual)
        {
            var selected = actual.ToList();
            Assert.NotEmpty(selected);
            Assert.NotEqual(rows.Count, selected.Count);
            Assert.Equal(expected, selected);
        }
    }
}
