/*
 * Holds a named record keyed by an integer Id.
 */
namespace CertAdmin.Domain.Model;

public class CprGroup
{
    public int Id { get; set; }
    public string? Name { get; set; }
}
