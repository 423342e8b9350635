/*
 * Flags whether a revision portfolio update changed anything and whether search needs
 * synchronising, with presets for no change, a search-synchronised change and a local-only change.
 */
namespace CertAdmin.Domain.Model;

public readonly record struct ProductApprovalRevisionPortfolioChange(
    bool HasChanges,
    bool RequiresSearchSync)
{
    public static ProductApprovalRevisionPortfolioChange None { get; } =
        new(false, false);

    public static ProductApprovalRevisionPortfolioChange SearchSynchronized { get; } =
        new(true, true);

    public static ProductApprovalRevisionPortfolioChange LocalOnly { get; } =
        new(true, false);

    /// <summary>
    /// ORs each flag, so LocalOnly combined with SearchSynchronized yields (true, true).
    /// </summary>
    public ProductApprovalRevisionPortfolioChange Combine(
        ProductApprovalRevisionPortfolioChange change)
        => new(
            HasChanges || change.HasChanges,
            RequiresSearchSync || change.RequiresSearchSync);
}
