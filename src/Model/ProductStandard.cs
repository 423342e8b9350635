/*
 * Describes a product standard, identified by Id and shown by Name.
 */
namespace CertAdmin.Domain.Model;

public class ProductStandard
{
    public int Id { get; set; }
    public string Name { get; set; }
}
