/*
 * Join row that links one person approval to one scope by their ids.
 */
namespace CertAdmin.Domain.Model;

public class PersonApprovalScope
{
    public int ScopeId { get; set; }
    public Scopes Scope { get; set; } = null!;
    public int PersonApprovalId { get; set; }
    public PersonApproval PersonApproval { get; set; } = null!;
}
