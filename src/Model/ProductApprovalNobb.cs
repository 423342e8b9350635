namespace CertAdmin.Domain.Model;

/// <summary>
/// Association between a product approval and one cached NOBB snapshot.
/// </summary>
public class ProductApprovalNobb
{
    /// <summary>Parent product approval.</summary>
    public ProductApproval ProductApproval { get; set; }
    /// <summary>Identifier of the parent product approval.</summary>
    public int ProductApprovalId { get; set; }

    /// <summary>NOBB snapshot linked to the product approval.</summary>
    public Nobb Nobb { get; set; }
    /// <summary>Identifier of the linked NOBB snapshot.</summary>
    public int NobbId { get; set; }
}
