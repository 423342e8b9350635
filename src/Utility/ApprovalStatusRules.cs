/*
 * Approval status rules exist in two forms: bool methods that test single values in memory, and
 * expression trees over Approval and ProductApproval that an IQueryable provider can translate.
 * Both forms compare status ids as ints against the same constants, so they must change together.
 * Expiry windows truncate their bounds to midnight. The renewal and contract cutoffs keep their
 * time of day.
 */
using System;
using System.Linq.Expressions;
using CertAdmin.Domain.Model;

namespace CertAdmin.Domain.Utility;

public static class ApprovalStatusRules
{
    /// <summary>
    /// Status 1 is the only valid status. PendingExcludedStatusId (2) is the only invalid status
    /// and is also excluded from the renewal and contract pending rules.
    /// </summary>
    public const int ValidStatusId = 1;
    public const int PendingExcludedStatusId = 2;

    public const int ExpiryTargetStatusId = PendingExcludedStatusId;

    public static int[] ValidStatusIds => [ValidStatusId];

    public static int[] InvalidStatusIds => [PendingExcludedStatusId];

    public static int[] UnderWorkStatusIds => [3, 5];

    public static bool IsValidStatus(int approvalStatusId) =>
        approvalStatusId == ValidStatusId;

    public static bool IsInvalidStatus(int approvalStatusId) =>
        approvalStatusId == PendingExcludedStatusId;

    public static bool IsUnderWorkStatus(int approvalStatusId) =>
        approvalStatusId is 3 or 5;

    /// <summary>
    /// A null ValidToDate is open-ended and counts as current. Example: asOf at 15:00 becomes
    /// midnight of that day, so a ValidToDate at midnight of the same day still passes.
    /// </summary>
    public static bool HasCurrentValidToDate(
        DateTime? validToDate,
        DateTime asOf) =>
        validToDate is null || validToDate.Value >= asOf.Date;

    /// <summary>
    /// True only for a valid, unrevoked approval whose ValidToDate falls in the inclusive range
    /// from the asOf day to the cutoff day. Unlike HasCurrentValidToDate, a null ValidToDate never
    /// qualifies. A ValidToDate later than midnight on the cutoff day falls outside the range.
    /// </summary>
    public static bool IsExpiringWithin(
        int approvalStatusId,
        DateTime? revokedDate,
        DateTime? validToDate,
        DateTime asOf,
        DateTime cutoff)
    {
        var startDate = asOf.Date;
        var cutoffDate = cutoff.Date;

        return approvalStatusId == ValidStatusId &&
               revokedDate is null &&
               validToDate is not null &&
               validToDate.Value >= startDate &&
               validToDate.Value <= cutoffDate;
    }

    /// <summary>
    /// Any status except 2 qualifies, including 3 and 5. sentDate is compared with the full cutoff,
    /// time included, so a send later in the day than the cutoff's time does not count.
    /// IsContractPending applies the same rule to contract dates.
    /// </summary>
    public static bool IsRenewalPending(
        int approvalStatusId,
        DateTime? sentDate,
        DateTime? renewalReceivedDate,
        DateTime cutoff) =>
        approvalStatusId != PendingExcludedStatusId &&
        sentDate is not null &&
        sentDate.Value <= cutoff &&
        renewalReceivedDate is null;

    public static bool IsContractPending(
        int approvalStatusId,
        DateTime? sentDate,
        DateTime? contractReceivedDate,
        DateTime cutoff) =>
        approvalStatusId != PendingExcludedStatusId &&
        sentDate is not null &&
        sentDate.Value <= cutoff &&
        contractReceivedDate is null;

    public static Expression<Func<Approval, bool>> HasCurrentValidToDateExpression(
        DateTime asOf)
    {
        var asOfDate = asOf.Date;

        return approval =>
            approval.ValidToDate == null || approval.ValidToDate >= asOfDate;
    }

    public static Expression<Func<ProductApproval, bool>>
        ProductApprovalExpiringWithinExpression(
            DateTime asOf,
            DateTime cutoff)
    {
        var startDate = asOf.Date;
        var cutoffDate = cutoff.Date;

        return approval =>
            approval.ApprovalStatusId == ValidStatusId &&
            approval.RevocedDate == null &&
            approval.ValidToDate != null &&
            approval.ValidToDate >= startDate &&
            approval.ValidToDate <= cutoffDate;
    }

    public static Expression<Func<Approval, bool>> RenewalPendingExpression(
        DateTime cutoff) =>
        approval =>
            approval.ApprovalStatusId != PendingExcludedStatusId &&
            approval.RenewalSentDate != null &&
            approval.RenewalSentDate <= cutoff &&
            approval.RenewalRecvDate == null;

    public static Expression<Func<ProductApproval, bool>>
        ContractPendingExpression(DateTime cutoff) =>
        approval =>
            approval.ApprovalStatusId != PendingExcludedStatusId &&
            approval.ContractSentDate != null &&
            approval.ContractSentDate <= cutoff &&
            approval.ContractReceivedDate == null;
}
