/*
 * Extends Person with a birth date and a postal address, plus a PublishCity flag stored beside
 * City; BirthDate and country are optional.
 */
using System;

namespace CertAdmin.Domain.Model
{
    public class CertifiedPerson : Person
    {
        public DateTime? BirthDate { get; set; }
        public string Address { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public bool PublishCity { get; set; }
        public Country Country { get; set; }
        public int? CountryId { get; set; }
    }
}
