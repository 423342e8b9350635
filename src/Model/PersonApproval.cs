/*
 * Approval granted to a certified person. It adds employer, standard, level, discipline and
 * missing-invoice flags to the base approval. ReplaceScopes brings a scope list in line with a
 * requested set of scope ids, editing the list in place and reporting what it added and removed.
 */
namespace CertAdmin.Domain.Model;

public class PersonApproval : Approval
{
    public CertifiedPerson CertifiedPerson { get; set; } = null!;
    public int CertifiedPersonId { get; set; }
    public Company? Employer { get; set; }
    public int? EmployerId { get; set; }
    public ApprovalStandard? Standard { get; set; }
    public int? StandardId { get; set; }
    public ApprovalLevel? Level { get; set; }
    public int? ApprovalDisciplineId { get; set; }
    public ApprovalDiscipline? ApprovalDiscipline { get; set; }
    public int? LevelId { get; set; }
    public bool MissingInvoiceInfo { get; set; }
    public DateTime? MissingInvoiceInfoDate { get; set; }

    /// <summary>
    /// Example: existing scopes 1 and 2, requested [2, 3, 3, -1]. The request normalizes to [2, 3],
    /// so 3 is added and 1 removed, and the change lists one of each. A null request normalizes to
    /// empty and removes every tracked scope. With no difference, None is returned.
    /// </summary>
    public static PersonApprovalScopeChange ReplaceScopes(
        int personApprovalId,
        IList<PersonApprovalScope> existingScopes,
        IEnumerable<int>? requestedScopeIds)
    {
        List<int> requestedScopeIdList = NormalizeScopeIds(requestedScopeIds);
        // Built before any additions, so scopes added below are never considered for removal. When
        // a ScopeId appears more than once, only its first entry is tracked.
        Dictionary<int, PersonApprovalScope> existingScopesByScopeId = existingScopes
            .GroupBy(scope => scope.ScopeId)
            .ToDictionary(group => group.Key, group => group.First());

        List<PersonApprovalScope> addedScopes = requestedScopeIdList
            .Where(scopeId => !existingScopesByScopeId.ContainsKey(scopeId))
            .Select(scopeId => new PersonApprovalScope
            {
                ScopeId = scopeId,
                PersonApprovalId = personApprovalId
            })
            .ToList();

        foreach (PersonApprovalScope addedScope in addedScopes)
        {
            existingScopes.Add(addedScope);
        }

        List<PersonApprovalScope> removedScopes = existingScopesByScopeId
            .Where(pair => !requestedScopeIdList.Contains(pair.Key))
            .Select(pair => pair.Value)
            .ToList();

        foreach (PersonApprovalScope removedScope in removedScopes)
        {
            existingScopes.Remove(removedScope);
        }

        return addedScopes.Count == 0 && removedScopes.Count == 0
            ? PersonApprovalScopeChange.None
            : new PersonApprovalScopeChange(addedScopes, removedScopes);
    }

    /// <summary>
    /// Keeps only positive ids and drops repeats while keeping first-seen order. Null becomes an
    /// empty list.
    /// </summary>
    private static List<int> NormalizeScopeIds(IEnumerable<int>? scopeIds)
    {
        return scopeIds?
                .Where(scopeId => scopeId > 0)
                .Distinct()
                .ToList()
            ?? [];
    }
}
