/*
 * Tests FollowUp: planning inspection dates across one year, creating a planned follow-up, and
 * applying single and bulk edits.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Domain.Tests;

public class FollowUpTests
{
    private static readonly DateTime Today = new(2026, 5, 4);

    /// <summary>
    /// A zero issuedYear passes no issue date. Otherwise the issue date is a fixed day in March of
    /// that year.
    /// </summary>
    private static List<DateTime> Plan(int frequency, int interval, int year, int frequencyId = 2, int issuedYear = 2024) =>
        FollowUp.GetPlannedDates(frequencyId, frequency, interval, issuedYear == 0 ? null : new DateTime(issuedYear, 3, 1), year)
            .ToList();

    [Fact]
    public void PlansFollowUpsFromTheInspectionFrequency()
    {
        // Four per year places dates every three months from the start of the year, on the first
        // of the month. Three per year places them every four months.
        var dates = Plan(frequency: 4, interval: 1, year: 2026);
        Assert.Equal([new DateTime(2026, 1, 1), new DateTime(2026, 4, 1), new DateTime(2026, 7, 1), new DateTime(2026, 10, 1)], dates);

        var followUp = FollowUp.CreatePlanned(5, 6, FollowUpType.InspectionId, 7, dates[1], 3);
        Assert.Equal((5, 6, FollowUpType.InspectionId, 7, dates[1], false, 3),
            (followUp.ProductId, followUp.ManufacturerId, followUp.TypeId, followUp.OfficerId, followUp.PlannedDate, followUp.Done, followUp.ResultId));
    }

    [Fact]
    public void PlannedDatesFollowTheIntervalFromTheIssueYear()
    {
        Assert.Equal([new DateTime(2026, 1, 1), new DateTime(2026, 5, 1), new DateTime(2026, 9, 1)], Plan(3, 1, 2026));
        Assert.Equal(12, Plan(12, 1, 2026).Count);
        // Dates appear only when the year lies a positive whole number of intervals after the
        // issue year. Interval 2 gives nothing in the issue year or the year after, and one date
        // two years on. Interval 3 gives nothing two years on but one date six years on.
        Assert.Empty(Plan(1, 2, 2024));
        Assert.Empty(Plan(1, 2, 2025));
        Assert.Equal([new DateTime(2026, 1, 1)], Plan(1, 2, 2026));
        Assert.Empty(Plan(1, 3, 2026));
        Assert.Single(Plan(1, 3, 2030));
        // Frequency id 0 or a missing issue date yields no dates. A frequency of 0 or 13, or an
        // interval of 0, throws ArgumentOutOfRangeException.
        Assert.Empty(Plan(1, 1, 2026, frequencyId: 0));
        Assert.Empty(Plan(1, 1, 2026, issuedYear: 0));
        Assert.Throws<ArgumentOutOfRangeException>(() => Plan(0, 1, 2026));
        Assert.Throws<ArgumentOutOfRangeException>(() => Plan(13, 1, 2026));
        Assert.Throws<ArgumentOutOfRangeException>(() => Plan(1, 0, 2026));
    }

    [Fact]
    public void AppliesDetailsAndBulkUpdates()
    {
        var followUp = new FollowUp { DoneDate = new DateTime(2026, 3, 1) };
        Assert.Throws<ArgumentException>(() =>
            followUp.ApplyDetails(5, 6, 2, 7, null, false, null, null, null, null, 3, Today));

        // With done true and no done date given, the existing DoneDate is kept.
        followUp.ApplyDetails(5, null, 2, 7, new DateTime(2026, 2, 1), done: true, doneDate: null, Today, "Fine", null, 3, Today);
        Assert.Equal((5, null, 2, 7, new DateTime(2026, 2, 1), true, new DateTime(2026, 3, 1), Today, "Fine", 3),
            (followUp.ProductId, followUp.ManufacturerId, followUp.TypeId, followUp.OfficerId, followUp.PlannedDate,
                followUp.Done, followUp.DoneDate, followUp.ReportDate, followUp.Comment, followUp.ResultId));

        // Bulk update with done false clears DoneDate; with done true and no date given, it uses
        // today. When the argument that gave ResultId 4 is null, ResultId takes 3, the value of
        // the argument after it.
        followUp.ApplyBulkUpdate(8, new DateTime(2026, 6, 1), done: false, doneDate: null, null, null, 4, 3, Today);
        Assert.Equal((8, false, null, 4), (followUp.OfficerId, followUp.Done, followUp.DoneDate, followUp.ResultId));
        followUp.ApplyBulkUpdate(8, new DateTime(2026, 6, 1), done: true, doneDate: null, null, null, null, 3, Today);
        Assert.Equal((Today, 3), (followUp.DoneDate, followUp.ResultId));
    }
}
