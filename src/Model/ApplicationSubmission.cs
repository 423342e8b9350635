/*
 * Holds one application submission and enforces its workflow rules through two command paths.
 * Person applications run through an attached PersonApplicationWorkflow, and each change there
 * appends a versioned PersonApplicationWorkflowEvent. Other applications move between SIC, an
 * assigned head of research and project leaders, recording ApplicationSubmissionWorkflowEvent
 * rows. Commands run guard helpers that throw ApplicationWorkflowException before they change the
 * submission's own fields. Most legacy commands refuse once a person or internal workflow exists,
 * and person commands refuse without an initialized person workflow.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class ApplicationSubmission
{
    public Guid Id { get; set; }
    public ApprovalTypeId ApprovalTypeId { get; set; }
    public string? PersonApprovalSubtype { get; set; }
    public int ApplicantPersonId { get; set; }
    public Person Applicant { get; set; } = null!;
    public int? CompanyId { get; set; }
    public Company? Company { get; set; }
    public string SubmissionNumber { get; set; } = null!;
    public ApplicationStatus Status { get; set; }
    public DateTime SubmittedAt { get; set; } = DateTime.UtcNow;
    public string? RejectionReason { get; set; }
    public string? TransferredApprovalNote { get; set; }
    public string PayloadJson { get; set; } = null!;
    public int PayloadSchemaVersion { get; set; }
    public string? ContractPdfPath { get; set; }
    public string? SignedName { get; set; }
    public DateTime? SignedDate { get; set; }
    public int? ProcessedApprovalId { get; set; }
    public Approval? ProcessedApproval { get; set; }
    public int? AssignedHeadOfResearchId { get; set; }
    public Employee? AssignedHeadOfResearch { get; set; }
    public DateTime? AssignedAt { get; set; }
    public string? SpecialistAreas { get; set; }
    public DateTime? LastForwardedAt { get; set; }
    /// <summary>
    /// Only code inside this class changes this counter, always by increment: on person-workflow
    /// initialization, on each appended person event, and through AdvanceWorkflow or
    /// AdvanceInternalWorkflow.
    /// </summary>
    public int WorkflowVersion { get; private set; }
    public DateTime? ArchivedAt { get; set; }
    public int? ArchivedByEmployeeId { get; set; }
    public Employee? ArchivedByEmployee { get; set; }
    public ApplicationInternalWorkflow? InternalWorkflow { get; set; }
    public PersonApplicationWorkflow? PersonWorkflow { get; set; }

    /// <summary>
    /// Starts the person workflow for a Person-type submission that has neither workflow yet. The
    /// version is bumped first and passed to the workflow through a with-copy of the
    /// initialization, so a fresh submission at version 0 starts its workflow at version 1 and the
    /// caller's object is not altered.
    /// </summary>
    public void InitializePersonWorkflow(
        PersonApplicationWorkflowInitialization initialization,
        DateTime initializedAt)
    {
        ArgumentNullException.ThrowIfNull(initialization);
        if (ApprovalTypeId != ApprovalTypeId.Person)
            throw new ApplicationWorkflowException("Only person applications use the person workflow.");
        if (PersonWorkflow is not null || InternalWorkflow is not null)
            throw new ApplicationWorkflowException("The application workflow is already initialized.");

        WorkflowVersion++;
        PersonWorkflow = PersonApplicationWorkflow.Initialize(
            Id,
            initialization with { WorkflowVersion = WorkflowVersion },
            initializedAt);
    }

    /// <summary>
    /// Approves through the person workflow and links the certificate. Checks run in order: the
    /// workflow is open, then no certificate is linked yet. workflow.Approve runs before any
    /// submission field changes, so if it throws, Status and ProcessedApprovalId keep their old
    /// values. A blank note becomes null, otherwise it is trimmed, and the event comment uses that
    /// same value.
    /// </summary>
    public PersonApplicationWorkflowEvent ApprovePersonApplication(
        int actorEmployeeId,
        int processedApprovalId,
        PersonApplicationCertificateHandoff handoff,
        string? note,
        DateTime approvedAt)
    {
        var workflow = RequireOpenPersonWorkflow();
        if (ProcessedApprovalId.HasValue)
            throw new ApplicationWorkflowException("The application already has a linked certificate.");

        workflow.Approve(actorEmployeeId, handoff, approvedAt);
        Status = ApplicationStatus.TransferredToCertAdmin;
        ProcessedApprovalId = processedApprovalId;
        TransferredApprovalNote = string.IsNullOrWhiteSpace(note) ? null : note.Trim();
        // After approval the submission carries no rejection reason.
        RejectionReason = null;
        return AppendPersonWorkflowEvent(
            PersonApplicationWorkflowEventType.Approved,
            actorEmployeeId,
            approvedAt,
            TransferredApprovalNote,
            personApprovalId: processedApprovalId);
    }

    /// <summary>
    /// Changes the handled application type, checking the input before touching the workflow; both
    /// comparisons trim and ignore case. Example: submitted TypeA, current TypeB, corrected ' typea
    /// ' trims to 'typea'. That differs from TypeB and matches the submitted type, so the override
    /// is set to null instead of being stored, while the change entry still records TypeB to typea.
    /// </summary>
    public PersonApplicationWorkflowEvent? CorrectPersonApplicationType(
        int actorEmployeeId,
        string? submittedType,
        string? currentType,
        string? correctedType,
        string reason,
        DateTime correctedAt)
    {
        if (string.IsNullOrWhiteSpace(reason))
            throw new ApplicationWorkflowException("A reason is required to correct the application type.");

        var corrected = correctedType?.Trim();
        if (string.IsNullOrWhiteSpace(corrected) ||
            string.Equals(currentType?.Trim(), corrected, StringComparison.OrdinalIgnoreCase))
        {
            throw new ApplicationWorkflowException("The corrected application type must differ from the current one.");
        }

        var workflow = RequireOpenPersonWorkflow();
        var restoresSubmittedType = string.Equals(
            submittedType?.Trim(),
            corrected,
            StringComparison.OrdinalIgnoreCase);
        workflow.SetHandledApplicationType(restoresSubmittedType ? null : corrected);
        return AppendPersonWorkflowEvent(
            PersonApplicationWorkflowEventType.ApplicationTypeCorrected,
            actorEmployeeId,
            correctedAt,
            reason.Trim(),
            changes: [new PersonApplicationFieldChange("ApplicationType", currentType, corrected)]);
    }

    /// <summary>
    /// The reason is checked before the workflow, so a blank reason is reported before any
    /// workflow-state error. The workflow's Reject runs before Status and the trimmed reason are
    /// stored.
    /// </summary>
    public PersonApplicationWorkflowEvent RejectPersonApplication(
        int actorEmployeeId,
        string? reason,
        DateTime rejectedAt)
    {
        if (string.IsNullOrWhiteSpace(reason))
            throw new ApplicationWorkflowException("A rejection reason is required.");

        RequireOpenPersonWorkflow().Reject(actorEmployeeId, rejectedAt);
        Status = ApplicationStatus.Rejected;
        RejectionReason = reason.Trim();
        return AppendPersonWorkflowEvent(
            PersonApplicationWorkflowEventType.Rejected,
            actorEmployeeId,
            rejectedAt,
            RejectionReason);
    }

    /// <summary>
    /// ReplaceBilling returns the field changes it made. An empty list means nothing differed, so
    /// no event is appended, WorkflowVersion stays the same and null is returned.
    /// </summary>
    public PersonApplicationWorkflowEvent? UpdatePersonApplicationBilling(
        int actorEmployeeId,
        PersonApplicationBilling billing,
        DateTime changedAt)
    {
        var changes = RequireOpenPersonWorkflow().ReplaceBilling(billing, actorEmployeeId, changedAt);
        return changes.Count == 0
            ? null
            : AppendPersonWorkflowEvent(
                PersonApplicationWorkflowEventType.BillingUpdated,
                actorEmployeeId,
                changedAt,
                changes: changes);
    }

    /// <summary>
    /// When RecordInvoicingChecks returns no changes, no event is appended, the version is not
    /// bumped and null is returned.
    /// </summary>
    public PersonApplicationWorkflowEvent? RecordPersonApplicationInvoicingChecks(
        int actorEmployeeId,
        bool paymentReceived,
        bool readyForPublication,
        DateTime changedAt)
    {
        var changes = RequireOpenPersonWorkflow()
            .RecordInvoicingChecks(paymentReceived, readyForPublication, actorEmployeeId, changedAt);
        return changes.Count == 0
            ? null
            : AppendPersonWorkflowEvent(
                PersonApplicationWorkflowEventType.InvoicingChecksUpdated,
                actorEmployeeId,
                changedAt,
                changes: changes);
    }

    /// <summary>
    /// Publication needs a linked certificate, which is checked after the workflow is confirmed
    /// open; the certificate id is copied onto the event.
    /// </summary>
    public PersonApplicationWorkflowEvent SendPersonApplicationToPublication(
        int actorEmployeeId,
        DateTime sentAt)
    {
        var workflow = RequireOpenPersonWorkflow();
        if (!ProcessedApprovalId.HasValue)
            throw new ApplicationWorkflowException("The application has no linked certificate.");

        workflow.SendToPublication(actorEmployeeId, sentAt);
        return AppendPersonWorkflowEvent(
            PersonApplicationWorkflowEventType.SentToPublication,
            actorEmployeeId,
            sentAt,
            personApprovalId: ProcessedApprovalId);
    }

    /// <summary>
    /// Unlike sending, this does not itself check for a linked certificate. ProcessedApprovalId is
    /// passed as it is, so it may be null on the event.
    /// </summary>
    public PersonApplicationWorkflowEvent ConfirmPersonApplicationPublication(
        int actorEmployeeId,
        DateTime confirmedAt)
    {
        RequireOpenPersonWorkflow().ConfirmPublication(actorEmployeeId, confirmedAt);
        return AppendPersonWorkflowEvent(
            PersonApplicationWorkflowEventType.PublicationConfirmed,
            actorEmployeeId,
            confirmedAt,
            personApprovalId: ProcessedApprovalId);
    }

    /// <summary>
    /// Finds the workflow and checks archiving the same way RequireOpenPersonWorkflow does, but
    /// skips EnsureWritable, so that check does not refuse this command. The workflow receives the
    /// chosen stage along with the submission's own facts: whether a certificate is linked and
    /// whether Status is Rejected. A non-blank reason is required and is stored trimmed as the
    /// event comment.
    /// </summary>
    public PersonApplicationWorkflowEvent ResolvePersonApplicationMigration(
        int actorEmployeeId,
        PersonApplicationStage stage,
        string reason,
        DateTime resolvedAt)
    {
        if (string.IsNullOrWhiteSpace(reason))
            throw new ApplicationWorkflowException("Explain how the migration condition was resolved.");

        var workflow = PersonWorkflow
            ?? throw new ApplicationWorkflowException("The person workflow is not initialized.");
        if (ArchivedAt.HasValue)
            throw new ApplicationWorkflowException("Archived applications cannot be changed.");

        workflow.ResolveMigrationReview(
            stage,
            ProcessedApprovalId.HasValue,
            Status == ApplicationStatus.Rejected,
            actorEmployeeId,
            resolvedAt);
        return AppendPersonWorkflowEvent(
            PersonApplicationWorkflowEventType.MigrationResolved,
            actorEmployeeId,
            resolvedAt,
            reason.Trim(),
            personApprovalId: ProcessedApprovalId);
    }

    /// <summary>
    /// Shared gate for person commands. It throws unless the workflow exists, the submission is not
    /// archived and the workflow's own EnsureWritable passes, checked in that order.
    /// </summary>
    private PersonApplicationWorkflow RequireOpenPersonWorkflow()
    {
        var workflow = PersonWorkflow
            ?? throw new ApplicationWorkflowException("The person workflow is not initialized.");
        if (ArchivedAt.HasValue)
            throw new ApplicationWorkflowException("Archived applications cannot be changed.");

        workflow.EnsureWritable();
        return workflow;
    }

    /// <summary>
    /// Bumps WorkflowVersion and stamps the new value on the event, so version 3 yields an event at
    /// version 4. Field changes are copied into event change rows; when the params argument is
    /// omitted, the collection is empty and the event has no changes. The ! on PersonWorkflow holds
    /// because every caller first obtained the workflow or threw.
    /// </summary>
    private PersonApplicationWorkflowEvent AppendPersonWorkflowEvent(
        PersonApplicationWorkflowEventType eventType,
        int actorEmployeeId,
        DateTime createdAt,
        string? comment = null,
        int? personApprovalId = null,
        params IReadOnlyCollection<PersonApplicationFieldChange> changes)
    {
        WorkflowVersion++;
        var workflowEvent = new PersonApplicationWorkflowEvent
        {
            ApplicationSubmissionId = Id,
            EventType = eventType,
            ActorEmployeeId = actorEmployeeId,
            CreatedAt = createdAt,
            WorkflowVersion = WorkflowVersion,
            Comment = comment,
            PersonApprovalId = personApprovalId,
            Changes = changes.Select(change => new PersonApplicationWorkflowEventChange
            {
                Field = change.Field,
                OldValue = change.OldValue,
                NewValue = change.NewValue
            }).ToList()
        };
        PersonWorkflow!.Events.Add(workflowEvent);
        return workflowEvent;
    }

    /// <summary>
    /// SIC-stage edit of type and specialist areas that counts as a workflow change and bumps the
    /// version.
    /// </summary>
    public void UpdateReviewMetadata(ApprovalTypeId approvalTypeId, string? specialistAreas)
    {
        EnsureWorkflowCanTransition();
        EnsureSicOwned();
        SetReviewMetadata(approvalTypeId, specialistAreas);
        AdvanceWorkflow();
    }

    /// <summary>
    /// Same guards and edit as UpdateReviewMetadata, but WorkflowVersion is left unchanged.
    /// </summary>
    public void UpdateReviewMetadataForForwarding(ApprovalTypeId approvalTypeId, string? specialistAreas)
    {
        EnsureWorkflowCanTransition();
        EnsureSicOwned();
        SetReviewMetadata(approvalTypeId, specialistAreas);
    }

    /// <summary>
    /// Blank specialist areas are stored as null; any other value is trimmed.
    /// </summary>
    private void SetReviewMetadata(ApprovalTypeId approvalTypeId, string? specialistAreas)
    {
        ApprovalTypeId = approvalTypeId;
        SpecialistAreas = string.IsNullOrWhiteSpace(specialistAreas) ? null : specialistAreas.Trim();
    }

    /// <summary>
    /// Hands a SIC-stage submission to a head of research. EnsureSicOwned guarantees no head of
    /// research is assigned on entry, so the assignment and its time are set here. Status becomes
    /// UnderReview, any earlier rejection reason is cleared, and the new head of research is the
    /// event recipient.
    /// </summary>
    public void ForwardToHeadOfResearch(int headOfResearchId, int actorEmployeeId, string? comment, DateTime assignedAt)
    {
        EnsureWorkflowCanTransition();
        EnsureSicOwned();
        if (AssignedHeadOfResearchId != headOfResearchId)
        {
            AssignedHeadOfResearchId = headOfResearchId;
            AssignedAt = assignedAt;
        }
        Status = ApplicationStatus.UnderReview;
        RejectionReason = null;
        AddWorkflowEvent(ApplicationWorkflowEventType.ForwardedToHeadOfResearch, actorEmployeeId, ApplicationWorkflowTargetRole.HeadOfResearch, comment, assignedAt, [headOfResearchId]);
        AdvanceWorkflow();
    }

    /// <summary>
    /// Only the assigned head of research may forward, and only while no project leaders are
    /// assigned. Ids are de-duplicated and sorted first, so [7, 3, 7] creates assignments for 3 and
    /// 7 and the same pair become the event recipients. Empty input leaves no ids and throws.
    /// </summary>
    public void ForwardToProjectLeaders(
        IReadOnlyCollection<int> projectLeaderIds,
        int actorEmployeeId,
        string? comment,
        DateTime assignedAt)
    {
        EnsureWorkflowCanTransition();
        if (AssignedHeadOfResearchId != actorEmployeeId)
            throw new ApplicationWorkflowException("Only the assigned research leader can forward this application.");
        if (ProjectLeaderAssignments.Count != 0)
            throw new ApplicationWorkflowException("Only applications in research-leader review can be forwarded to project leaders.");

        var distinctIds = projectLeaderIds.Distinct().Order().ToArray();
        if (distinctIds.Length == 0)
            throw new ApplicationWorkflowException("At least one project leader is required.");

        foreach (var projectLeaderId in distinctIds)
            ProjectLeaderAssignments.Add(new ApplicationSubmissionProjectLeaderAssignment
            {
                ApplicationSubmissionId = Id,
                ProjectLeaderId = projectLeaderId,
                AssignedByEmployeeId = actorEmployeeId,
                AssignedAt = assignedAt
            });

        AddWorkflowEvent(ApplicationWorkflowEventType.ForwardedToProjectLeaders, actorEmployeeId, ApplicationWorkflowTargetRole.ProjectLeader, comment, assignedAt, distinctIds);
        AdvanceWorkflow();
    }

    /// <summary>
    /// Gives the submission back to SIC by clearing the head-of-research assignment and setting
    /// Status to Received, which lets EnsureSicOwned pass again for SIC commands.
    /// </summary>
    public void ReturnToSic(int actorEmployeeId, string? comment, DateTime returnedAt)
    {
        EnsureWorkflowCanTransition();
        if (AssignedHeadOfResearchId != actorEmployeeId)
            throw new ApplicationWorkflowException("Only the assigned research leader can return this application to SIC.");
        if (ProjectLeaderAssignments.Count != 0)
            throw new ApplicationWorkflowException("Only applications in research-leader review can be returned to SIC.");

        ProjectLeaderAssignments.Clear();
        AssignedHeadOfResearchId = null;
        AssignedAt = null;
        Status = ApplicationStatus.Received;
        AddWorkflowEvent(ApplicationWorkflowEventType.ReturnedToSic, actorEmployeeId, ApplicationWorkflowTargetRole.Sic, comment, returnedAt, []);
        AdvanceWorkflow();
    }

    /// <summary>
    /// Any one assigned project leader can return the submission, and doing so removes every
    /// project-leader assignment, not just the actor's. Assignments exist only after
    /// ForwardToProjectLeaders, which requires an assigned head of research, and ReturnToSic
    /// refuses while they exist. So the ! on AssignedHeadOfResearchId holds here, and that person
    /// is the event recipient.
    /// </summary>
    public void ReturnToHeadOfResearch(int actorEmployeeId, string? comment, DateTime returnedAt)
    {
        EnsureWorkflowCanTransition();
        if (!ProjectLeaderAssignments.Any(assignment => assignment.ProjectLeaderId == actorEmployeeId))
            throw new ApplicationWorkflowException("Only an assigned project leader can return this application.");

        ProjectLeaderAssignments.Clear();
        AddWorkflowEvent(ApplicationWorkflowEventType.ReturnedToHeadOfResearch, actorEmployeeId, ApplicationWorkflowTargetRole.HeadOfResearch, comment, returnedAt, [AssignedHeadOfResearchId!.Value]);
        AdvanceWorkflow();
    }

    /// <summary>
    /// Rejection is allowed only in the SIC stage. The reason is stored and used as the event
    /// comment as given, without trimming.
    /// </summary>
    public void RejectFromSic(int actorEmployeeId, string reason, DateTime rejectedAt)
    {
        EnsureWorkflowCanTransition();
        EnsureSicOwned();
        Status = ApplicationStatus.Rejected;
        RejectionReason = reason;
        AddWorkflowEvent(ApplicationWorkflowEventType.Rejected, actorEmployeeId, ApplicationWorkflowTargetRole.Sic, reason, rejectedAt, []);
        AdvanceWorkflow();
    }

    /// <summary>
    /// Links the approval from the SIC stage and trims or nulls the note. After this,
    /// EnsureWorkflowCanTransition refuses further stage changes.
    /// </summary>
    public void TransferToCertAdmin(int actorEmployeeId, int processedApprovalId, string? note, DateTime transferredAt)
    {
        EnsureWorkflowCanTransition();
        EnsureSicOwned();
        Status = ApplicationStatus.TransferredToCertAdmin;
        ProcessedApprovalId = processedApprovalId;
        TransferredApprovalNote = string.IsNullOrWhiteSpace(note) ? null : note.Trim();
        AddWorkflowEvent(ApplicationWorkflowEventType.Transferred, actorEmployeeId, ApplicationWorkflowTargetRole.Sic, TransferredApprovalNote, transferredAt, []);
        AdvanceWorkflow();
    }

    /// <summary>
    /// Handoff path that skips EnsureWorkflowCanTransition, so an internal workflow and the
    /// assignment state do not block it. It refuses only a person workflow, UnderReview or Rejected
    /// status, archiving, or an already linked approval. The event is added directly with no
    /// recipients, and the version is bumped through AdvanceInternalWorkflow.
    /// </summary>
    public void CompleteHandoff(int actorEmployeeId, int processedApprovalId, string? note, DateTime transferredAt)
    {
        EnsureNoPersonWorkflow();
        if (Status is ApplicationStatus.UnderReview or ApplicationStatus.Rejected
            || ArchivedAt.HasValue || ProcessedApprovalId.HasValue)
            throw new ApplicationWorkflowException("The application cannot be handed off in its current state.");

        Status = ApplicationStatus.TransferredToCertAdmin;
        ProcessedApprovalId = processedApprovalId;
        TransferredApprovalNote = string.IsNullOrWhiteSpace(note) ? null : note.Trim();
        WorkflowEvents.Add(new ApplicationSubmissionWorkflowEvent
        {
            EventType = ApplicationWorkflowEventType.Transferred,
            ActorEmployeeId = actorEmployeeId,
            TargetRole = ApplicationWorkflowTargetRole.Sic,
            Comment = TransferredApprovalNote,
            CreatedAt = transferredAt
        });
        AdvanceInternalWorkflow();
    }

    /// <summary>
    /// Reverses a transfer for legacy submissions only. It uses its own guards because
    /// EnsureWorkflowCanTransition refuses transferred status. The approval link and note are
    /// cleared, and Status returns to UnderReview.
    /// </summary>
    public void UnlinkProcessedApproval(int actorEmployeeId, DateTime unlinkedAt)
    {
        EnsureNoPersonWorkflow();
        if (InternalWorkflow is not null)
            throw new ApplicationWorkflowException("Use the initialized internal workflow for this action.");
        if (Status != ApplicationStatus.TransferredToCertAdmin)
            throw new ApplicationWorkflowException("Only transferred applications can unlink an approval.");
        if (!ProcessedApprovalId.HasValue)
            throw new ApplicationWorkflowException("The application has no linked approval.");

        ProcessedApprovalId = null;
        TransferredApprovalNote = null;
        Status = ApplicationStatus.UnderReview;
        AddWorkflowEvent(ApplicationWorkflowEventType.ApprovalUnlinked, actorEmployeeId, ApplicationWorkflowTargetRole.Sic, null, unlinkedAt, []);
        AdvanceWorkflow();
    }

    /// <summary>
    /// This method has no guards, so it runs in any state, including archived submissions and those
    /// with a person workflow.
    /// </summary>
    public void MarkForwardingSucceeded(DateTime forwardedAt)
    {
        LastForwardedAt = forwardedAt;
        // Forwarding records attempt metadata but is not a workflow mutation.
    }

    /// <summary>
    /// Only Rejected legacy submissions can be archived. A repeat call does nothing: the first time
    /// and employee stay, and no event or version bump follows.
    /// </summary>
    public void Archive(int employeeId, DateTime archivedAt)
    {
        EnsureNoPersonWorkflow();
        if (InternalWorkflow is not null)
            throw new ApplicationWorkflowException("Use the initialized internal workflow for this action.");
        if (Status != ApplicationStatus.Rejected)
            throw new ApplicationWorkflowException("Only rejected applications can be archived.");
        if (!ArchivedAt.HasValue)
        {
            ArchivedAt = archivedAt;
            ArchivedByEmployeeId = employeeId;
            AddWorkflowEvent(ApplicationWorkflowEventType.Archived, employeeId, ApplicationWorkflowTargetRole.Sic, null, archivedAt, []);
            AdvanceWorkflow();
        }
    }

    /// <summary>
    /// There is no status check; restoring a submission that is not archived does nothing. Status
    /// is left as it is.
    /// </summary>
    public void Restore(int employeeId, DateTime restoredAt)
    {
        EnsureNoPersonWorkflow();
        if (InternalWorkflow is not null)
            throw new ApplicationWorkflowException("Use the initialized internal workflow for this action.");
        if (ArchivedAt.HasValue)
        {
            ArchivedAt = null;
            ArchivedByEmployeeId = null;
            AddWorkflowEvent(ApplicationWorkflowEventType.Restored, employeeId, ApplicationWorkflowTargetRole.Sic, null, restoredAt, []);
            AdvanceWorkflow();
        }
    }

    /// <summary>
    /// Base guard for legacy commands, checked in order: no person workflow, no internal workflow,
    /// no linked approval, not archived.
    /// </summary>
    private void EnsureReviewMetadataIsUnlocked()
    {
        EnsureNoPersonWorkflow();
        if (InternalWorkflow is not null)
            throw new ApplicationWorkflowException("Legacy application workflow actions are unavailable after internal workflow initialization.");
        if (ProcessedApprovalId.HasValue)
            throw new ApplicationWorkflowException("Review metadata is locked after an approval is linked.");
        if (ArchivedAt.HasValue)
            throw new ApplicationWorkflowException("Archived applications cannot be changed.");
    }

    private void EnsureNoPersonWorkflow()
    {
        if (PersonWorkflow is not null)
            throw new ApplicationWorkflowException("Use the person application workflow for this action.");
    }

    /// <summary>
    /// Adds to the base guard a refusal for submissions that are transferred or rejected.
    /// </summary>
    private void EnsureWorkflowCanTransition()
    {
        EnsureReviewMetadataIsUnlocked();
        if (Status == ApplicationStatus.TransferredToCertAdmin)
            throw new ApplicationWorkflowException("Transferred applications cannot change workflow stage.");
        if (Status == ApplicationStatus.Rejected)
            throw new ApplicationWorkflowException("Rejected applications cannot change workflow stage.");
    }

    /// <summary>
    /// Appends a legacy event with one recipient row per employee id. It does not touch
    /// WorkflowVersion, so callers follow it with AdvanceWorkflow.
    /// </summary>
    private void AddWorkflowEvent(
        ApplicationWorkflowEventType eventType,
        int actorEmployeeId,
        ApplicationWorkflowTargetRole targetRole,
        string? comment,
        DateTime createdAt,
        IReadOnlyCollection<int> recipients)
    {
        WorkflowEvents.Add(new ApplicationSubmissionWorkflowEvent
        {
            EventType = eventType,
            ActorEmployeeId = actorEmployeeId,
            TargetRole = targetRole,
            Comment = comment,
            CreatedAt = createdAt,
            Recipients = recipients.Select(employeeId => new ApplicationSubmissionWorkflowEventRecipient { EmployeeId = employeeId }).ToList()
        });
    }

    /// <summary>
    /// The SIC stage means no head of research is assigned and there are no project-leader
    /// assignments.
    /// </summary>
    private void EnsureSicOwned()
    {
        if (AssignedHeadOfResearchId.HasValue || ProjectLeaderAssignments.Count > 0)
            throw new ApplicationWorkflowException("The application is not currently in SIC review.");
    }

    /// <summary>
    /// Both advance methods do the same increment; only the second is public, and CompleteHandoff
    /// uses it.
    /// </summary>
    private void AdvanceWorkflow() => WorkflowVersion++;

    public void AdvanceInternalWorkflow() => WorkflowVersion++;

    /// <summary>
    /// Child collections start empty. ProjectLeaderAssignments drives the routing guards, and
    /// WorkflowEvents holds the legacy event log.
    /// </summary>
    public IList<ApplicationSubmissionAttachment> Attachments { get; set; } = new List<ApplicationSubmissionAttachment>();
    public IList<ApplicationSubmissionProductGroup> ProductGroups { get; set; } = new List<ApplicationSubmissionProductGroup>();
    public IList<ApplicationSubmissionProjectLeaderAssignment> ProjectLeaderAssignments { get; set; } = new List<ApplicationSubmissionProjectLeaderAssignment>();
    public IList<ApplicationSubmissionWorkflowEvent> WorkflowEvents { get; set; } = new List<ApplicationSubmissionWorkflowEvent>();
}
