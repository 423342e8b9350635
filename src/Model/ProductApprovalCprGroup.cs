/*
 * Join row that links one product approval to one CPR group by both keys.
 */
namespace CertAdmin.Domain.Model;

public class ProductApprovalCprGroup
{
    public ProductApproval ProductApproval { get; set; } = null!;
    public int ProductApprovalId { get; set; }
    public CprGroup CprGroup { get; set; } = null!;
    public int CprGroupId { get; set; }
}
