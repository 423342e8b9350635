namespace CertAdmin.Domain.Model;

/// <summary>
/// Association between a product approval and one cached NRF snapshot.
/// </summary>
public class ProductApprovalNrf
{
    /// <summary>Parent product approval.</summary>
    public ProductApproval ProductApproval { get; set; }
    /// <summary>Identifier of the parent product approval.</summary>
    public int ProductApprovalId { get; set; }

    /// <summary>NRF snapshot linked to the product approval.</summary>
    public Nrf Nrf { get; set; }
    /// <summary>Identifier of the linked NRF snapshot.</summary>
    public int NrfId { get; set; }
}
