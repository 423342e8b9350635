/*
 * Join row that links one product approval to one product standard by both keys and navigations.
 */
namespace CertAdmin.Domain.Model;

public class ProductApprovalProductStandard
{
    public ProductApproval ProductApproval { get; set; } = null!;
    public int ProductApprovalId { get; set; }
    public ProductStandard ProductStandard { get; set; } = null!;
    public int ProductStandardId { get; set; }
}
