/*
 * Holds a named group that Employee refers to through GroupId.
 */
namespace CertAdmin.Domain.Model;

public class Group
{
    public int Id { get; set; }
    public string? Name { get; set; }
}
