/*
 * Join row that links one product approval to one product group by both keys.
 */
namespace CertAdmin.Domain.Model;

public class ProductApprovalProductGroup
{
    public ProductApproval ProductApproval { get; set; } = null!;
    public int ProductApprovalId { get; set; }
    public ProductGroup ProductGroup { get; set; } = null!;
    public int ProductGroupId { get; set; }
}
