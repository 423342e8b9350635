/*
 * Lookup row pairing an approval status Id with its display name.
 */
namespace CertAdmin.Domain.Model
{
    public class ApprovalStatus
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
