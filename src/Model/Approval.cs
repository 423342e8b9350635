/*
 * Base record shared by person and product approvals. It holds number and names, approval type,
 * issuer and holder companies, officers, lifecycle dates, fee data and comments. Status changes go
 * through three chained methods: the fullest one sets changer, date and comment on top of the
 * status id set by the simplest.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class Approval
{
    public int Id { get; set; }
    public string? Number { get; set; }
    public string? Accredited { get; set; }
    public string? Name { get; set; }
    public ApprovalType ApprovalType { get; set; } = null!;
    /// <summary>
    /// The type key is the ApprovalTypeId enum, alongside the ApprovalType navigation above.
    /// </summary>
    public ApprovalTypeId ApprovalTypeId { get; set; }
    public Company? Issuer { get; set; }
    public int? IssuerId { get; set; }
    public Company? Holder { get; set; }
    public int? HolderId { get; set; }
    public Project? InitialProject { get; set; }
    public int? InitialProjectId { get; set; }
    public Person ApprovalOfficer { get; set; } = null!;
    public int? ApprovalOfficerId { get; set; }
    public ApprovalStatus? ApprovalStatus { get; set; }
    /// <summary>
    /// The id is non-nullable while the ApprovalStatus navigation is nullable. The status methods
    /// below change only the id.
    /// </summary>
    public int ApprovalStatusId { get; set; }
    public DateTime? StatusDate { get; set; }
    public string? StatusChangedBy { get; set; }
    public string? Description { get; set; }
    public DateTime? ApplicationDate { get; set; }
    public DateTime? IssuedDate { get; set; }
    public DateTime? RevisedDate { get; set; }
    public DateTime? ValidToDate { get; set; }
    public DateTime? CorrectedDate { get; set; }
    public DateTime? RevocedDate { get; set; }
    public DateTime? RenewalSentDate { get; set; }
    public DateTime? RenewalRecvDate { get; set; }
    public Employee? HeadOfResearch { get; set; }
    public int? HeadOfResearchId { get; set; }
    public string? HeadOfResearchComment { get; set; }
    public Employee? RevisionOfficer { get; set; }
    public int? RevisionOfficerId { get; set; }
    public Employee? QualityAssurer { get; set; }
    public int? QualityAssurerId { get; set; }
    /// <summary>
    /// A plain number kept apart from the ApprovalFeeClass reference, which is keyed by
    /// ApprovalFeeId.
    /// </summary>
    public int? ApprovalFee { get; set; }
    public ApprovalFee? ApprovalFeeClass { get; set; }
    public int? ApprovalFeeId { get; set; }
    public string? Comment { get; set; }
    public string? StatusComment { get; set; }
    public string? EnName { get; set; }
    public string? EnDescription { get; set; }
    public string? Discriminator { get; set; }

    /// <summary>
    /// Changes only the id. StatusDate, StatusChangedBy, StatusComment and the navigation keep
    /// their earlier values.
    /// </summary>
    public void SetApprovalStatus(int approvalStatusId)
    {
        ApprovalStatusId = approvalStatusId;
    }

    /// <summary>
    /// Always overwrites StatusChangedBy, so passing null clears it.
    /// </summary>
    public void SetApprovalStatus(int approvalStatusId, string? statusChangedBy)
    {
        SetApprovalStatus(approvalStatusId);
        StatusChangedBy = statusChangedBy;
    }

    /// <summary>
    /// Every argument overwrites its field, so a null date or comment clears the stored one.
    /// ProductApproval builds its own status update on this method.
    /// </summary>
    public void SetApprovalStatusDetails(
        int approvalStatusId,
        string? statusChangedBy,
        DateTime? statusDate,
        string? statusComment)
    {
        SetApprovalStatus(approvalStatusId, statusChangedBy);
        StatusDate = statusDate;
        StatusComment = statusComment;
    }
}
