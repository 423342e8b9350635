/*
 * Ties a fee amount, price code and integer Interval to one approval type, keyed by the same
 * ApprovalTypeId type that ApprovalType uses as its Id.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model
{
    public class ApprovalFee
    {
        public int Id { get; set; }
        public ApprovalType ApprovalType { get; set; }
        public ApprovalTypeId ApprovalTypeId { get; set; }
        public string PriceCode { get; set; }
        public int Fee { get; set; }
        public int Interval { get; set; }
        public string Description { get; set; }
    }
}
