/*
 * Join row linking one Product to one Company, without its own Id.
 */
namespace CertAdmin.Domain.Model;

public class ProductCompany
{
    public Product Product { get; set; } = null!;
    public int ProductId { get; set; }
    public Company Company { get; set; } = null!;
    public int CompanyId { get; set; }
}
