/*
 * A product with a default and an English name, tied to one ProductApproval.
 */
namespace CertAdmin.Domain.Model;

public class Product
{
     public int Id { get; set; }
    public string? Name { get; set; }
    public ProductApproval ProductApproval { get; set; } = null!;
    public int ProductApprovalId { get; set; }
    public string? EnName { get; set; }
}
