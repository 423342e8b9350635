/*
 * Links a Role, by RoleId, to one page identified by the string PageId.
 */
namespace CertAdmin.Domain.Model;

public class RolePageAccess
{
    public int RoleId { get; set; }
    public Role Role { get; set; }
    public string PageId { get; set; }
}
