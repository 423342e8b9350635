/*
 * Extends Person with account name, employee number, former-employee flag, an optional Group, and
 * an optional link to another Employee through HeadOfResearch.
 */
namespace CertAdmin.Domain.Model;

public class Employee : Person
{
    public string? UserName { get; set; }
    public int EmployeeNumber { get; set; }
    public bool? FormerEmployee { get; set; }
    public int? GroupId { get; set; }
    public Group? Group { get; set; }
    public Employee? HeadOfResearch { get; set; }
    public int? HeadOfResearchId { get; set; }
}
