/*
 * Names one level within an approval standard, linked to it through StandardId.
 */
namespace CertAdmin.Domain.Model
{
    public class ApprovalLevel
    {
        public int Id { get; set; }
        public string Level { get; set; }
        public ApprovalStandard Standard { get; set; }
        public int StandardId { get; set; }
    }
}
