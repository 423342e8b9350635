/*
 * Holds a person's contact details, with a publish flag per channel; NormalizedEmail is only
 * settable from inside this class, and Name and PrefPhone are computed.
 */
namespace CertAdmin.Domain.Model;

public class Person
{
    public int Id { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Phone { get; set; }
    public bool PublishPhone { get; set; }
    public string? Mobile { get; set; }
    public bool PublishMobile { get; set; }
    public string? Fax { get; set; }
    public string? Email { get; set; }
    public string? PrivateEmail { get; set; }
    public string? NormalizedEmail { get; private set; }
    public bool PublishEmail { get; set; }
    public bool LogonAccess { get; set; }
    public string? Comment { get; set; }
    public string? Discriminator { get; set; }
    
    /// <summary>
    /// A missing part still leaves the space, so a LastName of "X" alone gives " X".
    /// </summary>
    public string? Name => FirstName + " " + LastName;
    /// <summary>
    /// Mobile is chosen whenever it is non-null, even if empty; otherwise Phone, which may be null.
    /// </summary>
    public string? PrefPhone => Mobile ?? Phone;
}
