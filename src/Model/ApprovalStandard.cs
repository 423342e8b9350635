/*
 * Names an approval standard and may link it to a discipline through the nullable
 * ApprovalDisciplineId.
 */
namespace CertAdmin.Domain.Model
{
    public class ApprovalStandard
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ApprovalDiscipline ApprovalDiscipline { get; set; }
        public int? ApprovalDisciplineId { get; set; }
    }
}
