/*
 * Product approval. It adds holder contact, control project, contract dates, inspection and
 * control frequencies and revision portfolio fields to the base approval. Revision portfolio
 * setters compare the normalized new value with the current one and return None when they match.
 * Otherwise they store it and report a change kind: SearchSynchronized for dates, intent and
 * assigned employees, LocalOnly for the comment and routing. Status propagation and valid-to
 * extension are captured as value objects from requested values. Other setters reject ids that are
 * not positive or defined.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class ProductApproval : Approval
{
    public Person? HolderContact { get; set; }
    public int? HolderContactId { get; set; }
    public Project? ControlProject { get; set; }
    public int? ControlProjectId { get; set; }
    public DateTime? ContractSentDate { get; set; }
    public DateTime? ContractReceivedDate { get; set; }
    public DateTime? ConfirmationSendtDate { get; set; }
    public bool EnvironmentalDeclaration { get; set; }
    public FollowUpFrequency InspectionFrequency { get; set; } = null!;
    public int InspectionFrequencyId { get; set; }
    public FollowUpFrequency ControlFrequency { get; set; } = null!;
    public int ControlFrequencyId { get; set; }
    public DateTime? CertificateExpirationDate { get; set; }
    public string? ProductStandardComment { get; set; }
    public bool UnderRevision { get; set; }
    public RenewalIntent? RenewalIntent { get; set; }
    public string? RevisionPortfolioComment { get; set; }
    /// <summary>
    /// Mode and reason change only through SetRevisionPortfolioRouting, or through
    /// SetHeadOfResearch, which resets them to Automatic.
    /// </summary>
    public RevisionPortfolioRoutingMode RevisionPortfolioRoutingMode { get; private set; }
    public string? RevisionPortfolioRoutingReason { get; private set; }
    public DateTime? ArchievedDate { get; set; }

    public ProductApprovalRevisionPortfolioChange SetRevisionPortfolioRenewalSentDate(DateTime? sentDate)
    {
        // Only the day counts. A value at 14:30 on the stored day is reported as unchanged, and
        // the stored value is always the midnight form.
        DateTime? normalized = sentDate?.Date;
        DateTime? normalizedCurrent = RenewalSentDate?.Date;

        if (Nullable.Equals(normalizedCurrent, normalized))
        {
            return ProductApprovalRevisionPortfolioChange.None;
        }

        RenewalSentDate = normalized;
        return ProductApprovalRevisionPortfolioChange.SearchSynchronized;
    }

    public ProductApprovalRevisionPortfolioChange SetRevisionPortfolioRenewalReceivedDate(DateTime? receivedDate)
    {
        DateTime? normalized = receivedDate?.Date;
        // Same day-only comparison and storage as the sent date.
        DateTime? normalizedCurrent = RenewalRecvDate?.Date;

        if (Nullable.Equals(normalizedCurrent, normalized))
        {
            return ProductApprovalRevisionPortfolioChange.None;
        }

        RenewalRecvDate = normalized;
        return ProductApprovalRevisionPortfolioChange.SearchSynchronized;
    }

    public ProductApprovalRevisionPortfolioChange SetRevisionPortfolioRenewalIntent(RenewalIntent? renewalIntent)
    {
        if (Nullable.Equals(RenewalIntent, renewalIntent))
        {
            return ProductApprovalRevisionPortfolioChange.None;
        }

        RenewalIntent = renewalIntent;
        return ProductApprovalRevisionPortfolioChange.SearchSynchronized;
    }

    public ProductApprovalRevisionPortfolioChange SetRevisionPortfolioComment(string? comment)
    {
        // Blank or whitespace-only input becomes null, and both sides are trimmed before an
        // ordinal compare. So " x " against a stored "x" is no change.
        string? normalized = NormalizeRevisionPortfolioComment(comment);

        if (string.Equals(
            NormalizeRevisionPortfolioComment(RevisionPortfolioComment),
            normalized,
            StringComparison.Ordinal))
        {
            return ProductApprovalRevisionPortfolioChange.None;
        }

        RevisionPortfolioComment = normalized;
        return ProductApprovalRevisionPortfolioChange.LocalOnly;
    }

    /// <summary>
    /// Two nulls count as equal. Only the id is set; the RevisionOfficer navigation is left as is.
    /// </summary>
    public ProductApprovalRevisionPortfolioChange SetRevisionOfficer(int? revisionOfficerId)
    {
        if (RevisionOfficerId == revisionOfficerId)
        {
            return ProductApprovalRevisionPortfolioChange.None;
        }

        RevisionOfficerId = revisionOfficerId;
        return ProductApprovalRevisionPortfolioChange.SearchSynchronized;
    }

    public ProductApprovalRevisionPortfolioChange SetHeadOfResearch(int? headOfResearchId)
    {
        if (HeadOfResearchId == headOfResearchId)
        {
            return ProductApprovalRevisionPortfolioChange.None;
        }

        HeadOfResearchId = headOfResearchId;
        // Drops the navigation when it points at another employee, so it cannot contradict the new
        // id.
        if (HeadOfResearch?.Id != headOfResearchId)
        {
            HeadOfResearch = null;
        }
        // Any head-of-research change puts routing back to Automatic and clears the reason, even
        // after DirectAssigneesOnly was chosen.
        RevisionPortfolioRoutingMode = RevisionPortfolioRoutingMode.Automatic;
        RevisionPortfolioRoutingReason = null;
        return ProductApprovalRevisionPortfolioChange.SearchSynchronized;
    }

    public ProductApprovalRevisionPortfolioChange SetRevisionPortfolioRouting(
        RevisionPortfolioRoutingMode routingMode,
        string? reason)
    {
        if (!Enum.IsDefined(routingMode))
        {
            throw new ArgumentOutOfRangeException(nameof(routingMode), routingMode,
                "Revision portfolio routing mode must be defined.");
        }

        // Automatic ignores the given reason and stores null. Other modes need a valid reason, and
        // an invalid one throws before any field is changed.
        string? normalizedReason = routingMode == RevisionPortfolioRoutingMode.Automatic
            ? null
            : NormalizeRevisionPortfolioRoutingReason(reason);
        var change = ProductApprovalRevisionPortfolioChange.None;

        // DirectAssigneesOnly removes any head of research. That counts as a search-relevant
        // change even when the mode itself is unchanged.
        if (routingMode == RevisionPortfolioRoutingMode.DirectAssigneesOnly && HeadOfResearchId is not null)
        {
            HeadOfResearchId = null;
            HeadOfResearch = null;
            change = ProductApprovalRevisionPortfolioChange.SearchSynchronized;
        }

        // Example: mode and reason already match but a head of research was set. Only the
        // SearchSynchronized from clearing it is returned.
        if (RevisionPortfolioRoutingMode == routingMode &&
            string.Equals(RevisionPortfolioRoutingReason, normalizedReason, StringComparison.Ordinal))
        {
            return change;
        }

        RevisionPortfolioRoutingMode = routingMode;
        RevisionPortfolioRoutingReason = normalizedReason;
        // A mode or reason change adds LocalOnly to whatever change was already collected.
        return change.Combine(ProductApprovalRevisionPortfolioChange.LocalOnly);
    }

    public ProductApprovalRevisionPortfolioChange SetQualityAssurer(int? qualityAssurerId)
    {
        if (QualityAssurerId == qualityAssurerId)
        {
            return ProductApprovalRevisionPortfolioChange.None;
        }

        QualityAssurerId = qualityAssurerId;
        return ProductApprovalRevisionPortfolioChange.SearchSynchronized;
    }

    public ProductApprovalStatusPropagation CaptureStatusPropagation(
        int? requestedStatusId,
        bool requestedUnderRevision)
    {
        // Hands this approval and the requested status and revision flag to the propagation type.
        // Its result is what ApplyDuplicateStatusPropagation takes.
        return ProductApprovalStatusPropagation.Capture(this, requestedStatusId, requestedUnderRevision);
    }

    /// <summary>
    /// Runs the base status chain, so changer, date and comment are all overwritten, then sets the
    /// revision flag.
    /// </summary>
    public void SetProductApprovalStatusDetails(
        int approvalStatusId,
        string? statusChangedBy,
        DateTime? statusDate,
        string? statusComment,
        bool underRevision)
    {
        SetApprovalStatusDetails(approvalStatusId, statusChangedBy, statusDate, statusComment);
        UnderRevision = underRevision;
    }

    public void ApplyDuplicateStatusPropagation(ProductApprovalStatusPropagation propagation)
    {
        // When propagated, only the status id is set, not the changer, date or comment.
        // UnderRevision is overwritten in every case.
        if (propagation.ShouldPropagateStatus)
        {
            SetApprovalStatus(propagation.NewStatusId);
        }

        UnderRevision = propagation.NewUnderRevision;
    }

    /// <summary>
    /// Only reports an extension and does not change ValidToDate. Example: if the approval is under
    /// revision after the update, its existing day is D and the requested day is D+30, the change
    /// holds (D, D+30). If the requested day is the same or earlier, either date is null, or the
    /// approval is not under revision, the result is None.
    /// </summary>
    public ProductApprovalValidToExtensionChange CaptureValidToExtension(
        DateTime? requestedValidToDate,
        bool isUnderRevisionAfterUpdate)
    {
        DateTime? normalizedExistingValidToDate = ValidToDate?.Date;
        DateTime? normalizedRequestedValidToDate = requestedValidToDate?.Date;
        bool extendsValidToDate = isUnderRevisionAfterUpdate
            && normalizedExistingValidToDate is not null
            && normalizedRequestedValidToDate is not null
            && normalizedRequestedValidToDate.Value > normalizedExistingValidToDate.Value;

        return extendsValidToDate
            ? new ProductApprovalValidToExtensionChange(
                normalizedExistingValidToDate!.Value,
                normalizedRequestedValidToDate!.Value)
            : ProductApprovalValidToExtensionChange.None;
    }

    public void SetInspectionFrequency(int inspectionFrequencyId)
    {
        // Zero and negative ids are rejected. A positive id is stored without checking that it
        // exists.
        if (inspectionFrequencyId <= 0)
        {
            throw new ArgumentOutOfRangeException(
                nameof(inspectionFrequencyId),
                inspectionFrequencyId,
                "Inspection frequency must be a positive ID.");
        }

        InspectionFrequencyId = inspectionFrequencyId;
    }

    public void SetControlFrequency(int controlFrequencyId)
    {
        // Same positive-id rule as the inspection frequency.
        if (controlFrequencyId <= 0)
        {
            throw new ArgumentOutOfRangeException(
                nameof(controlFrequencyId),
                controlFrequencyId,
                "Control frequency must be a positive ID.");
        }

        ControlFrequencyId = controlFrequencyId;
    }

    public void SetApprovalType(ApprovalTypeId approvalTypeId)
    {
        // Rejects None and any value outside the enum, such as an integer cast to ApprovalTypeId.
        if (approvalTypeId == ApprovalTypeId.None || !Enum.IsDefined(approvalTypeId))
        {
            throw new ArgumentOutOfRangeException(
                nameof(approvalTypeId),
                approvalTypeId,
                "Approval type must be a defined non-zero value.");
        }

        ApprovalTypeId = approvalTypeId;
    }

    /// <summary>
    /// Sets only the id, with no range check, and leaves the ControlProject navigation untouched.
    /// </summary>
    public void AssignControlProject(int controlProjectId)
    {
        ControlProjectId = controlProjectId;
    }

    public void ClearControlProject()
    {
        ControlProjectId = null;
    }

    private static string? NormalizeRevisionPortfolioComment(string? value)
    {
        return string.IsNullOrWhiteSpace(value)
            ? null
            : value.Trim();
    }

    /// <summary>
    /// The length limit applies after trimming, so 500 characters plus surrounding spaces is
    /// accepted.
    /// </summary>
    private static string NormalizeRevisionPortfolioRoutingReason(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            throw new ArgumentException(
                "A reason is required for non-automatic revision portfolio routing.",
                nameof(value));
        }

        string normalized = value.Trim();
        if (normalized.Length > 500)
        {
            throw new ArgumentException(
                "Revision portfolio routing reason cannot exceed 500 characters.",
                nameof(value));
        }

        return normalized;
    }
}
