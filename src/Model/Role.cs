/*
 * Represents a named role that RolePageAccess entries grant page access to.
 */
namespace CertAdmin.Domain.Model;

public class Role
{
    public int Id { get; set; }
    public string Name { get; set; }
}
