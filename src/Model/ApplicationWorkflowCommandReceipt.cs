/*
 * Stores one processed workflow command for a submission: its command type and operation id, a
 * fingerprint of the request, and the identity of the result.
 */
namespace CertAdmin.Domain.Model;

public class ApplicationWorkflowCommandReceipt
{
    public long Id { get; set; }
    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationInternalWorkflow? Workflow { get; set; }
    public string CommandType { get; set; } = null!;
    public string OperationId { get; set; } = null!;
    public string RequestFingerprint { get; set; } = null!;
    public string ResultIdentity { get; set; } = null!;
    public DateTime CreatedAt { get; set; }
}
