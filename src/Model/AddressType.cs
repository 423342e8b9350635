/*
 * Lookup row naming a kind of address, referenced by Address.AddressTypeId.
 */
namespace CertAdmin.Domain.Model
{
    public class AddressType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
