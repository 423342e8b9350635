/*
 * Names a scope that belongs to one approval discipline through ApprovalDisciplineId.
 */
namespace CertAdmin.Domain.Model;

public class Scopes
{
    public int Id { get; set; }
    public string Name { get; set; }

    public int ApprovalDisciplineId { get; set; }
    public ApprovalDiscipline ApprovalDisciplines { get; set; }
}
