/*
 * Lookup row for an approval type, keyed by an ApprovalTypeId value rather than an int, with a
 * code and descriptions in two languages.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model
{
    public class ApprovalType
    {
        public ApprovalTypeId Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DescriptionEnglish { get; set; }
        public string Code { get; set; }
    }
}
