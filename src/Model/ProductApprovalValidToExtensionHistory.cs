/*
 * Builds an immutable history entry for a valid-to extension from the change, the original date,
 * the time of extension and the acting employee.
 */
namespace CertAdmin.Domain.Model;

public readonly record struct ProductApprovalValidToExtensionHistory(
    int ProductApprovalId,
    DateTime OriginalValidToDate,
    DateTime PreviousValidToDate,
    DateTime NewValidToDate,
    DateTime ExtendedAt,
    int? ExtendedByEmployeeId)
{
    public static ProductApprovalValidToExtensionHistory Create(
        int productApprovalId,
        ProductApprovalValidToExtensionChange change,
        DateTime originalValidToDate,
        DateTime extendedAt,
        int? extendedByEmployeeId)
    {
        // Rejects None or any change lacking either date, so both .Value reads below have values.
        if (!change.HasExtension)
        {
            throw new ArgumentException(
                "Valid-to extension change is required.",
                nameof(change));
        }

        // Only the original date is cut to midnight; previous, new and extended-at keep their time
        // parts.
        return new(
            productApprovalId,
            originalValidToDate.Date,
            change.PreviousValidToDate!.Value,
            change.NewValidToDate!.Value,
            extendedAt,
            extendedByEmployeeId);
    }
}
