/*
 * Plain data record for a project: an integer Id and an optional Name, nothing more.
 */
namespace CertAdmin.Domain.Model;

public class Project
{
    public int Id { get; set; }
    public string? Name { get; set; }
}
