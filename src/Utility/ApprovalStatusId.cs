/*
 * Approval statuses with explicit values 1 and 2, so the default zero matches neither.
 */
namespace CertAdmin.Domain.Utility;

public enum ApprovalStatusId
{
    Valid = 1,
    Revoked = 2,
}
