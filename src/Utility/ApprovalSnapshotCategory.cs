/*
 * Categories an approval snapshot can record, implicitly valued 0 to 2.
 */
namespace CertAdmin.Domain.Utility;

public enum ApprovalSnapshotCategory
{
    ApprovalType,
    ProductGroup,
    CprGroup,
}
