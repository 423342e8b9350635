/*
 * Records which person approval scopes were added and which were removed; None holds two empty
 * collections.
 */
namespace CertAdmin.Domain.Model;

public sealed record PersonApprovalScopeChange(
    IReadOnlyCollection<PersonApprovalScope> Added,
    IReadOnlyCollection<PersonApprovalScope> Removed)
{
    public static PersonApprovalScopeChange None { get; } =
        new([], []);
}
