/*
 * Provides PersonApplication property names as compile-time constants through nameof, so each
 * identifier follows its property when that property is renamed.
 */
namespace CertAdmin.Domain.Model;

/// <summary>
/// Canonical field identifiers used by person-approval personal-data pseudonymisation.
/// </summary>
public static class PersonApplicationFieldNames
{
    /// <summary>
    /// Each value is the bare property name, such as "InvoiceTo", with no type prefix.
    /// </summary>
    public const string InvoiceTo = nameof(PersonApplication.InvoiceTo);
    public const string InvoiceAddress = nameof(PersonApplication.InvoiceAddress);
    public const string InvoicePostalCode = nameof(PersonApplication.InvoicePostalCode);
    public const string InvoiceCity = nameof(PersonApplication.InvoiceCity);
    public const string InvoiceEmail = nameof(PersonApplication.InvoiceEmail);
    public const string InvoiceReference = nameof(PersonApplication.InvoiceReference);
    public const string PaymentReceived = nameof(PersonApplication.PaymentReceived);
    public const string ReadyForPublication = nameof(PersonApplication.ReadyForPublication);
    public const string ApplicationType = nameof(PersonApplication.ApplicationType);
}
