/*
 * Stores a single Number string, keyed by an integer Id.
 */
namespace CertAdmin.Domain.Model;

public class Nrf
{
    public int Id { get; set; }
    public string? Number { get; set; }
}
