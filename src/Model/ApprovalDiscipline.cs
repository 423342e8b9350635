/*
 * Names an approval discipline in local and English form, with optional MinApprovalNumber and
 * MaxApprovalNumber values.
 */
namespace CertAdmin.Domain.Model
{
    public class ApprovalDiscipline
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string EnName { get; set; }
        public int? MinApprovalNumber { get; set; }
        public int? MaxApprovalNumber { get; set; }
    }
}
