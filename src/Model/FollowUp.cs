/*
 * Models a product follow-up with a type, an optional manufacturer and officer, planned, done and
 * report dates, and a result, alongside lookup classes for types and results. GetPlannedDates
 * computes the first-of-month dates a product's frequency calls for in a given year, and
 * CreatePlanned builds an open follow-up for one such date. ApplyDetails and ApplyBulkUpdate both
 * end in ApplyStatus, so single and bulk edits share the same done-date and default-result rules.
 */
namespace CertAdmin.Domain.Model;

public class FollowUp
{
    public int Id { get; set; }

    public Product? Product { get; set; }
    public int ProductId { get; set; }

    public Company? Manufacturer { get; set; }
    public int? ManufacturerId { get; set; }

    public FollowUpType? Type { get; set; }
    public int TypeId { get; set; }

    public Employee? Officer { get; set; }
    public int? OfficerId { get; set; }

    public DateTime? PlannedDate { get; set; }

    public DateTime? DoneDate { get; set; }
    public bool Done { get; set; }

    public DateTime? ReportDate { get; set; }

    public FollowUpResult? Result { get; set; }
    public int? ResultId { get; set; }

    public string? Comment { get; set; }

    /// <summary>
    /// Creates a planned follow-up.
    /// </summary>
    public static FollowUp CreatePlanned(
        int productId,
        int? manufacturerId,
        int typeId,
        int officerId,
        DateTime plannedDate,
        int? defaultResultId) => new()
        {
            ProductId = productId,
            ManufacturerId = manufacturerId,
            TypeId = typeId,
            OfficerId = officerId,
            PlannedDate = plannedDate,
            Done = false,
            ResultId = defaultResultId,
        };

    /// <summary>
    /// Returns the planned dates for a product frequency in the target year.
    /// </summary>
    public static IEnumerable<DateTime> GetPlannedDates(
        int frequencyId,
        int frequency,
        int interval,
        DateTime? issuedDate,
        int year)
    {
        // No frequency or no issue date yields nothing, and this runs before validation, so
        // invalid frequency or interval values then pass unnoticed. As an iterator, the checks
        // below throw only when the result is enumerated, not at the call.
        if (frequencyId == 0 || issuedDate == null) yield break;

        ArgumentOutOfRangeException.ThrowIfLessThan(frequency, 1, nameof(frequency));
        ArgumentOutOfRangeException.ThrowIfGreaterThan(frequency, 12, nameof(frequency));
        ArgumentOutOfRangeException.ThrowIfLessThan(interval, 1, nameof(interval));

        var deltaYear = year - issuedDate.Value.Year;
        // With an interval above one, dates fall only on whole multiples of the interval after the
        // issue year: issued 2020 with interval 3 gives dates in 2023 and 2026, but none in 2020
        // or 2025. Interval 1 skips this test, so every year, even one before issue, gets dates.
        if (interval > 1 && (deltaYear <= 0 || deltaYear % interval != 0))
            yield break;

        // Integer division spreads the visits over the year: frequency 4 gives months 1, 4, 7 and
        // 10, and frequency 5 gives 1, 3, 5, 8 and 10.
        for (var i = 0; i < frequency; i++)
            yield return new DateTime(year, 1 + (12 * i / frequency), 1);
    }

    /// <summary>
    /// Applies details to the entity.
    /// </summary>
    public void ApplyDetails(
        int productId,
        int? manufacturerId,
        int typeId,
        int? officerId,
        DateTime? plannedDate,
        bool done,
        DateTime? doneDate,
        DateTime? reportDate,
        string? comment,
        int? requestedResultId,
        int? defaultResultId,
        DateTime today)
    {
        // A null planned date throws before any field is written, so a failed call leaves the
        // entity unchanged.
        if (plannedDate == null)
        {
            throw new ArgumentException("Planlagt dato er obligatorisk.");
        }

        ProductId = productId;
        ManufacturerId = manufacturerId;
        TypeId = typeId;
        OfficerId = officerId;
        ApplyStatus(plannedDate.Value, done, doneDate, reportDate, comment, requestedResultId, defaultResultId, today);
    }

    /// <summary>
    /// Updates a follow-up from a bulk edit command.
    /// </summary>
    public void ApplyBulkUpdate(
        int? officerId,
        DateTime plannedDate,
        bool done,
        DateTime? doneDate,
        DateTime? reportDate,
        string? comment,
        int? requestedResultId,
        int? defaultResultId,
        DateTime today)
    {
        OfficerId = officerId;
        ApplyStatus(plannedDate, done, doneDate, reportDate, comment, requestedResultId, defaultResultId, today);
    }

    private void ApplyStatus(
        DateTime plannedDate,
        bool done,
        DateTime? doneDate,
        DateTime? reportDate,
        string? comment,
        int? requestedResultId,
        int? defaultResultId,
        DateTime today)
    {
        PlannedDate = plannedDate;
        Done = done;
        // When done, the supplied date is used first, then any date already stored, then today.
        // Marking a fresh follow-up done without a date records today, and saving it again keeps
        // that earlier date. When not done, the supplied value is stored as is.
        DoneDate = done ? doneDate ?? DoneDate ?? today : doneDate;
        ReportDate = reportDate;
        Comment = comment;
        // A null request falls back to the default, so the result cannot be cleared while a
        // default exists.
        ResultId = requestedResultId ?? defaultResultId;
    }
}

public class FollowUpType
{
    public const int InspectionId = 1;
    public const int ControlId = 2;
    public const int IsoId = 5;
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? Code { get; set; }
}

public class FollowUpResult
{
    public int Id { get; set; }
    public FollowUpType? Type { get; set; }
    public int TypeId { get; set; }

    public string? Name { get; set; }
}
