/*
 * Plain data record for a country: an integer Id and an optional Name, nothing more.
 */
namespace CertAdmin.Domain.Model;

public class Country
{
    public int Id { get; set; }
    public string? Name { get; set; }
}
