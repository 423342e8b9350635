/*
 * Holds one postal address of a company, with AddressTypeId and CountryId as the keys behind their
 * navigation properties. CountryId is nullable, so the country is optional.
 */
namespace CertAdmin.Domain.Model
{
    public class Address
    {
        public Address()
        {
        }

        public int Id { get; set; }
        public Company Company { get; set; }
        public int CompanyId { get; set; }
        public AddressType AddressType { get; set; }
        public int AddressTypeId { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public Country Country { get; set; }
        public int? CountryId { get; set; }
    }

}
