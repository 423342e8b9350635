/*
 * Join row that links one application submission to one product group through both keys and their
 * navigation references.
 */
namespace CertAdmin.Domain.Model;

public class ApplicationSubmissionProductGroup
{
    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationSubmission ApplicationSubmission { get; set; } = null!;

    public int ProductGroupId { get; set; }
    public ProductGroup ProductGroup { get; set; } = null!;
}
