/*
 * Plain data record for a person application's invoicing: recipient, postal address, email and
 * reference as optional strings, an application type, and flags for payment received and readiness
 * for publication.
 */
namespace CertAdmin.Domain.Model;

public class PersonApplication
{
    public string? InvoiceTo { get; set; }
    public string? InvoiceAddress { get; set; }
    public string? InvoicePostalCode { get; set; }
    public string? InvoiceCity { get; set; }
    public string? InvoiceEmail { get; set; }
    public string? InvoiceReference { get; set; }
    public string? ApplicationType { get; set; }
    public bool PaymentReceived { get; set; }
    public bool ReadyForPublication { get; set; }
}
