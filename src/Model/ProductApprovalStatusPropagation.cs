/*
 * Computes the effective status and revision flag for a product approval edit and decides whether
 * the status change propagates; the approval overload reads the current values and defers to the
 * value overload.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public readonly record struct ProductApprovalStatusPropagation(
    int NewStatusId,
    bool NewUnderRevision,
    bool ShouldPropagateStatus,
    bool UnderRevisionChanged)
{
    public static ProductApprovalStatusPropagation Capture(
        ProductApproval approval,
        int? requestedStatusId,
        bool requestedUnderRevision)
        => Capture(
            approval.ApprovalStatusId,
            approval.UnderRevision,
            requestedStatusId,
            requestedUnderRevision);

    /// <summary>
    /// A null request keeps the current status. Propagation needs a real change to a status other
    /// than ApprovalStatusRules.ValidStatusId: current 2 with requested 3 propagates unless 3 is
    /// that id, and requested null never propagates.
    /// </summary>
    public static ProductApprovalStatusPropagation Capture(
        int currentStatusId,
        bool currentUnderRevision,
        int? requestedStatusId,
        bool requestedUnderRevision)
        => new(
            NewStatusId: requestedStatusId ?? currentStatusId,
            NewUnderRevision: requestedUnderRevision,
            ShouldPropagateStatus: currentStatusId != (requestedStatusId ?? currentStatusId)
                && (requestedStatusId ?? currentStatusId) != ApprovalStatusRules.ValidStatusId,
            UnderRevisionChanged: currentUnderRevision != requestedUnderRevision);
}
