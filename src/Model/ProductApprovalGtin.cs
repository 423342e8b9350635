namespace CertAdmin.Domain.Model;

/// <summary>
/// Association between a product approval and one controlled GTIN/EAN value.
/// </summary>
public class ProductApprovalGtin
{
    /// <summary>Parent product approval.</summary>
    public ProductApproval ProductApproval { get; set; }
    /// <summary>Identifier of the parent product approval.</summary>
    public int ProductApprovalId { get; set; }

    /// <summary>Controlled GTIN/EAN value associated with the approval.</summary>
    public Gtin Gtin { get; set; }
    /// <summary>Identifier of the associated GTIN/EAN value.</summary>
    public int GtinId { get; set; }
}
