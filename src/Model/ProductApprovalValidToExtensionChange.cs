/*
 * Holds the previous and new valid-to dates of an extension; HasExtension needs both dates set.
 */
namespace CertAdmin.Domain.Model;

public readonly record struct ProductApprovalValidToExtensionChange(
    DateTime? PreviousValidToDate,
    DateTime? NewValidToDate)
{
    public static ProductApprovalValidToExtensionChange None { get; } =
        new(null, null);

    public bool HasExtension =>
        PreviousValidToDate.HasValue
        && NewValidToDate.HasValue;
}
