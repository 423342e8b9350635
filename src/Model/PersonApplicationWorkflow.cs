/*
 * Tracks one person application through its processing stages, together with billing details,
 * invoicing checks, intake notification status and an audit trail. Initialize builds the workflow
 * from an initialization object, copies any billing and appends an Initialized event. Approve
 * moves a Received application to AwaitingInvoicing, and Reject moves it to Rejected.
 * SendToPublication then needs both invoicing checks set, and ConfirmPublication ends in
 * Completed. Every stage-guarded call first passes EnsureWritable, so an open migration review
 * blocks processing until ResolveMigrationReview sets a stage. Billing and invoicing-check edits
 * return field-level old and new values for the caller to record.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

/// <summary>
/// Immutable snapshot of invoice details, used both to read the workflow's billing fields and to
/// replace them as one unit.
/// </summary>
public sealed record PersonApplicationBilling(
    string InvoiceTo,
    string Address,
    string PostalCode,
    string City,
    string? Email,
    string? Reference);

public class PersonApplicationWorkflow
{
    public const int MaxBillingFieldLength = 200;
    public const int MaxReasonLength = 2000;
    public const int MaxApplicationTypeLength = 50;

    public Guid ApplicationSubmissionId { get; set; }
    public ApplicationSubmission? ApplicationSubmission { get; set; }
    /// <summary>
    /// The setters are private, so the stage and the audit fields change only through the methods
    /// below.
    /// </summary>
    public PersonApplicationStage Stage { get; private set; }
    public PersonApplicationInitializationOrigin InitializationOrigin { get; private set; }
    public DateTime InitializedAt { get; private set; }
    public string? MigrationReviewReason { get; private set; }
    public DateTime? MigrationResolvedAt { get; private set; }
    public int? MigrationResolvedByEmployeeId { get; private set; }
    public string? ApplicantName { get; private set; }
    public string? EmployerName { get; private set; }
    public string? EmployerOrganizationNumber { get; private set; }
    public string? HandledApplicationType { get; private set; }
    /// <summary>
    /// These are declared non-null but hold null until SetBilling runs, so a workflow initialized
    /// without billing exposes nulls here and in Billing.
    /// </summary>
    public string InvoiceTo { get; private set; } = null!;
    public string InvoiceAddress { get; private set; } = null!;
    public string InvoicePostalCode { get; private set; } = null!;
    public string InvoiceCity { get; private set; } = null!;
    public string? InvoiceEmail { get; private set; }
    public string? InvoiceReference { get; private set; }
    public bool PaymentReceived { get; private set; }
    public DateTime? PaymentReceivedChangedAt { get; private set; }
    public int? PaymentReceivedChangedByEmployeeId { get; private set; }
    public bool ReadyForPublication { get; private set; }
    public DateTime? ReadyForPublicationChangedAt { get; private set; }
    public int? ReadyForPublicationChangedByEmployeeId { get; private set; }
    public PersonApplicationCertificateHandoff? CertificateHandoff { get; private set; }
    public DateTime? ApprovedAt { get; private set; }
    public int? ApprovedByEmployeeId { get; private set; }
    public DateTime? RejectedAt { get; private set; }
    public int? RejectedByEmployeeId { get; private set; }
    public DateTime? SentToPublicationAt { get; private set; }
    public int? SentToPublicationByEmployeeId { get; private set; }
    public DateTime? PublicationConfirmedAt { get; private set; }
    public int? PublicationConfirmedByEmployeeId { get; private set; }
    public PersonApplicationIntakeNotificationState IntakeNotificationState { get; private set; }
    public DateTime? IntakeNotificationUpdatedAt { get; private set; }
    public string? IntakeNotificationDetail { get; private set; }
    /// <summary>
    /// A review is open while a reason is recorded and no resolution time is set; resolving sets
    /// the time and closes it.
    /// </summary>
    public bool RequiresMigrationReview => MigrationReviewReason is not null && MigrationResolvedAt is null;
    /// <summary>
    /// Billing may change only in Received or AwaitingInvoicing, and never while a migration review
    /// is open.
    /// </summary>
    public bool IsBillingEditable => !RequiresMigrationReview && Stage is
        PersonApplicationStage.Received or PersonApplicationStage.AwaitingInvoicing;

    /// <summary>
    /// Initializes a person-application workflow.
    /// </summary>
    public static PersonApplicationWorkflow Initialize(
        Guid applicationSubmissionId,
        PersonApplicationWorkflowInitialization initialization,
        DateTime initializedAt)
    {
        ArgumentNullException.ThrowIfNull(initialization);
        var workflow = new PersonApplicationWorkflow
        {
            ApplicationSubmissionId = applicationSubmissionId,
            Stage = initialization.Stage,
            InitializationOrigin = initialization.Origin,
            InitializedAt = initializedAt,
            MigrationReviewReason = Limit(initialization.MigrationReviewReason, MaxReasonLength),
            ApplicantName = initialization.ApplicantName,
            EmployerName = initialization.EmployerName,
            EmployerOrganizationNumber = initialization.EmployerOrganizationNumber,
            IntakeNotificationState = initialization.IntakeNotificationState,
            IntakeNotificationUpdatedAt = initializedAt,
        };
        if (initialization.Billing is not null)
        {
            // Copies billing without the review and stage checks, and without the change list,
            // that ReplaceBilling applies.
            workflow.SetBilling(initialization.Billing);
        }
        // The first audit event carries the workflow version, with the truncated migration reason
        // as its comment.
        workflow.Events.Add(new PersonApplicationWorkflowEvent
        {
            ApplicationSubmissionId = applicationSubmissionId,
            EventType = PersonApplicationWorkflowEventType.Initialized,
            CreatedAt = initializedAt,
            WorkflowVersion = initialization.WorkflowVersion,
            Comment = workflow.MigrationReviewReason,
        });
        return workflow;
    }

    public IList<PersonApplicationWorkflowEvent> Events { get; set; } = new List<PersonApplicationWorkflowEvent>();
    public IList<PersonApplicationCommandReceipt> CommandReceipts { get; set; } = new List<PersonApplicationCommandReceipt>();

    /// <summary>
    /// Builds a fresh record from the current fields on each access, so ReplaceBilling can hold it
    /// as the previous values while overwriting the fields.
    /// </summary>
    public PersonApplicationBilling Billing => new(
        InvoiceTo,
        InvoiceAddress,
        InvoicePostalCode,
        InvoiceCity,
        InvoiceEmail,
        InvoiceReference);

    /// <summary>
    /// Records the outcome of the intake notification.
    /// </summary>
    public void MarkIntakeNotification(
        PersonApplicationIntakeNotificationState state,
        string? detail,
        DateTime at)
    {
        // Calls are refused when the current state is NotApplicable or Staged. In any other state,
        // the new state, detail and time overwrite the old ones, and the detail is cut to 500
        // characters.
        if (IntakeNotificationState is PersonApplicationIntakeNotificationState.NotApplicable or PersonApplicationIntakeNotificationState.Staged)
        {
            throw new ApplicationWorkflowException("The intake notification has already been settled.");
        }

        IntakeNotificationState = state;
        IntakeNotificationDetail = Limit(detail, 500);
        IntakeNotificationUpdatedAt = at;
    }

    internal void Approve(
        int actorEmployeeId,
        PersonApplicationCertificateHandoff handoff,
        DateTime at)
    {
        // Approval is allowed only from Received and stores the certificate handoff alongside the
        // approver and the time.
        EnsureStage(PersonApplicationStage.Received, "Only received applications can be approved.");
        Stage = PersonApplicationStage.AwaitingInvoicing;
        CertificateHandoff = handoff;
        ApprovedAt = at;
        ApprovedByEmployeeId = actorEmployeeId;
    }

    internal void SetHandledApplicationType(string handledApplicationType)
    {
        // Shares the Received-only guard with Approve and Reject, so the type is fixed once the
        // application leaves Received.
        EnsureStage(PersonApplicationStage.Received, "The application type can be corrected only before approval.");
        HandledApplicationType = handledApplicationType;
    }

    internal void Reject(int actorEmployeeId, DateTime at)
    {
        EnsureStage(PersonApplicationStage.Received, "Only received applications can be rejected.");
        Stage = PersonApplicationStage.Rejected;
        RejectedAt = at;
        RejectedByEmployeeId = actorEmployeeId;
    }

    internal IReadOnlyList<PersonApplicationFieldChange> ReplaceBilling(
        PersonApplicationBilling billing,
        int actorEmployeeId,
        DateTime at)
    {
        ArgumentNullException.ThrowIfNull(billing);
        // Checked first so that an open review gets its own message, even though IsBillingEditable
        // would also be false during a review.
        EnsureWritable();
        if (!IsBillingEditable)
        {
            throw new ApplicationWorkflowException("Billing can be changed only before the application is sent to publication.");
        }

        var previous = Billing;
        var changes = new List<PersonApplicationFieldChange>();
        // Each field is compared ordinally, so a change in letter case alone counts. Changing only
        // the city gives one entry with the old and new city.
        AddChange(changes, nameof(InvoiceTo), previous.InvoiceTo, billing.InvoiceTo);
        AddChange(changes, nameof(InvoiceAddress), previous.Address, billing.Address);
        AddChange(changes, nameof(InvoicePostalCode), previous.PostalCode, billing.PostalCode);
        AddChange(changes, nameof(InvoiceCity), previous.City, billing.City);
        AddChange(changes, nameof(InvoiceEmail), previous.Email, billing.Email);
        AddChange(changes, nameof(InvoiceReference), previous.Reference, billing.Reference);
        // Identical billing returns an empty list without touching the fields or the ready flag.
        if (changes.Count == 0)
        {
            return changes;
        }

        SetBilling(billing);
        // Any real billing change withdraws readiness, and the withdrawal is reported as an extra
        // change. SendToPublication then refuses until the ready flag is confirmed again through
        // RecordInvoicingChecks.
        if (ReadyForPublication)
        {
            changes.Add(new PersonApplicationFieldChange(
                nameof(ReadyForPublication),
                BooleanText(true),
                BooleanText(false)));
            ReadyForPublication = false;
            ReadyForPublicationChangedAt = at;
            ReadyForPublicationChangedByEmployeeId = actorEmployeeId;
        }

        return changes;
    }

    internal IReadOnlyList<PersonApplicationFieldChange> RecordInvoicingChecks(
        bool paymentReceived,
        bool readyForPublication,
        int actorEmployeeId,
        DateTime at)
    {
        EnsureStage(
            PersonApplicationStage.AwaitingInvoicing,
            "Invoicing checks can be recorded only while the application awaits invoicing.");
        var changes = new List<PersonApplicationFieldChange>();
        // Only flags whose value differs are written and reported, so an unchanged flag keeps its
        // earlier timestamp and employee. Calling with both values unchanged returns an empty
        // list.
        if (PaymentReceived != paymentReceived)
        {
            changes.Add(new PersonApplicationFieldChange(
                nameof(PaymentReceived),
                BooleanText(PaymentReceived),
                BooleanText(paymentReceived)));
            PaymentReceived = paymentReceived;
            PaymentReceivedChangedAt = at;
            PaymentReceivedChangedByEmployeeId = actorEmployeeId;
        }

        if (ReadyForPublication != readyForPublication)
        {
            changes.Add(new PersonApplicationFieldChange(
                nameof(ReadyForPublication),
                BooleanText(ReadyForPublication),
                BooleanText(readyForPublication)));
            ReadyForPublication = readyForPublication;
            ReadyForPublicationChangedAt = at;
            ReadyForPublicationChangedByEmployeeId = actorEmployeeId;
        }

        return changes;
    }

    internal void SendToPublication(int actorEmployeeId, DateTime at)
    {
        EnsureStage(
            PersonApplicationStage.AwaitingInvoicing,
            "Only applications awaiting invoicing can be sent to publication.");
        // Both checks must be true at the moment of sending, since either can be set back to false
        // while the application awaits invoicing.
        if (!PaymentReceived || !ReadyForPublication)
        {
            throw new ApplicationWorkflowException("Payment received and ready for publication must both be confirmed first.");
        }

        Stage = PersonApplicationStage.AwaitingPublication;
        SentToPublicationAt = at;
        SentToPublicationByEmployeeId = actorEmployeeId;
    }

    internal void ConfirmPublication(int actorEmployeeId, DateTime at)
    {
        EnsureStage(
            PersonApplicationStage.AwaitingPublication,
            "Only applications awaiting publication can be marked as published.");
        Stage = PersonApplicationStage.Completed;
        PublicationConfirmedAt = at;
        PublicationConfirmedByEmployeeId = actorEmployeeId;
    }

    internal void ResolveMigrationReview(
        PersonApplicationStage stage,
        bool hasLinkedCertificate,
        bool isRejected,
        int actorEmployeeId,
        DateTime at)
    {
        // This does not go through EnsureWritable, which would throw exactly when a review is
        // open.
        if (!RequiresMigrationReview)
        {
            throw new ApplicationWorkflowException("The application does not require migration review.");
        }

        // The chosen stage must agree with the application's state. Received needs no certificate
        // and no rejection, and Rejected needs a rejection without a certificate. Every other
        // stage needs a linked certificate and no rejection, so choosing AwaitingInvoicing for an
        // application with no certificate throws.
        var valid = stage switch
        {
            PersonApplicationStage.Received => !hasLinkedCertificate && !isRejected,
            PersonApplicationStage.Rejected => isRejected && !hasLinkedCertificate,
            _ => hasLinkedCertificate && !isRejected,
        };
        if (!valid)
        {
            throw new ApplicationWorkflowException("The selected stage does not match the application's certificate link and status.");
        }

        // Only the stage and the resolution audit fields are set; approval, payment and
        // publication timestamps stay empty even when a later stage is chosen.
        Stage = stage;
        MigrationResolvedAt = at;
        MigrationResolvedByEmployeeId = actorEmployeeId;
    }

    /// <summary>
    /// Used by EnsureStage and ReplaceBilling, so every stage transition and billing change is
    /// blocked while RequiresMigrationReview is true.
    /// </summary>
    internal void EnsureWritable()
    {
        if (RequiresMigrationReview)
        {
            throw new ApplicationWorkflowException("The application requires migration review before it can be processed.");
        }
    }

    private void EnsureStage(PersonApplicationStage expected, string message)
    {
        EnsureWritable();
        // Runs after the review check, so an open review is reported before any stage mismatch.
        if (Stage != expected)
        {
            throw new ApplicationWorkflowException(message);
        }
    }

    /// <summary>
    /// Writes all six fields with no checks and no change tracking; callers handle both.
    /// </summary>
    private void SetBilling(PersonApplicationBilling billing)
    {
        InvoiceTo = billing.InvoiceTo;
        InvoiceAddress = billing.Address;
        InvoicePostalCode = billing.PostalCode;
        InvoiceCity = billing.City;
        InvoiceEmail = billing.Email;
        InvoiceReference = billing.Reference;
    }

    private static void AddChange(
        List<PersonApplicationFieldChange> changes,
        string field,
        string? oldValue,
        string? newValue)
    {
        if (!string.Equals(oldValue, newValue, StringComparison.Ordinal))
        {
            changes.Add(new PersonApplicationFieldChange(field, oldValue, newValue));
        }
    }

    /// <summary>
    /// Gives fixed lower-case text for the old and new values in field changes.
    /// </summary>
    private static string BooleanText(bool value) => value ? "true" : "false";

    /// <summary>
    /// Null and short values pass through unchanged; longer ones keep their first maxLength
    /// characters.
    /// </summary>
    private static string? Limit(string? value, int maxLength) =>
        value is null || value.Length <= maxLength ? value : value[..maxLength];
}
