/*
 * Tests the person-application workflow on ApplicationSubmission, covering initialization,
 * approval, invoicing checks, publication, type correction, rejection, migration review and intake
 * notification. NewPersonSubmission builds each starting submission and picks the initialization
 * origin from whether billing is given. The tests call steps in the order the workflow requires:
 * approval moves Received to AwaitingInvoicing, both invoicing checks must be confirmed before
 * publication, and confirming publication completes the application. Each step returns an event
 * whose type, version and field changes are asserted. A repeated update that changes nothing
 * returns null instead of an event.
 */
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using static CertAdmin.Domain.Tests.ApplicationReviewTests;
using EventType = CertAdmin.Domain.Utility.PersonApplicationWorkflowEventType;

namespace CertAdmin.Domain.Tests;

public class PersonApplicationTests
{
    /// <summary>
    /// Shared billing record for several tests. Because it is a record, tests compare it by value
    /// and derive variants with `with`, as in the Bergen city change.
    /// </summary>
    internal static readonly PersonApplicationBilling Billing =
        new("Bygg AS", "Storgata 1", "0155", "Oslo", "faktura@bygg.no", null);

    /// <summary>
    /// Builds a person submission with an initialized workflow. A null billing selects the Backfill
    /// origin and a non-null billing selects NewSubmission, so the no-billing test exercises the
    /// backfill path.
    /// </summary>
    internal static ApplicationSubmission NewPersonSubmission(
        PersonApplicationBilling? billing,
        PersonApplicationStage stage = PersonApplicationStage.Received,
        string? migrationReviewReason = null,
        PersonApplicationIntakeNotificationState intake = PersonApplicationIntakeNotificationState.Pending)
    {
        var submission = NewSubmission(ApprovalTypeId.Person);
        // WorkflowVersion 0 goes in, but the first test reads version 1 on the single Initialized
        // event and version 2 on Approved, so each recorded event raises the version by one.
        submission.InitializePersonWorkflow(
            new PersonApplicationWorkflowInitialization(
                stage,
                billing is null ? PersonApplicationInitializationOrigin.Backfill : PersonApplicationInitializationOrigin.NewSubmission,
                migrationReviewReason, "Kari Nordmann", "Bygg AS", "912345678", billing, intake, WorkflowVersion: 0),
            At);
        return submission;
    }

    [Fact]
    public void CarriesAPersonApplicationFromApprovalToPublication()
    {
        var submission = NewPersonSubmission(Billing);
        var workflow = submission.PersonWorkflow!;
        // InvoiceTo is expected to equal the first billing field, so the workflow copies it from
        // the billing record.
        Assert.Equal((PersonApplicationStage.Received, "Bygg AS", 1),
            (workflow.Stage, workflow.InvoiceTo, workflow.Events.Single().WorkflowVersion));

        // Employee 5 approves with approval id 4711. The note " New " is expected back trimmed as
        // "New", and the submission status changes to TransferredToCertAdmin.
        var approved = submission.ApprovePersonApplication(5, 4711, PersonApplicationCertificateHandoff.NewCertificate, " New ", At);
        Assert.Equal((ApplicationStatus.TransferredToCertAdmin, 4711, "New"),
            (submission.Status, submission.ProcessedApprovalId, submission.TransferredApprovalNote));
        Assert.Equal((EventType.Approved, 4711, 2),
            (approved.EventType, approved.PersonApprovalId, approved.WorkflowVersion));
        Assert.Equal(PersonApplicationStage.AwaitingInvoicing, workflow.Stage);

        // Publication is refused before any checks are recorded. It is still refused after only
        // payment is confirmed.
        Refused("must both be confirmed", () => submission.SendPersonApplicationToPublication(5, At));
        submission.RecordPersonApplicationInvoicingChecks(5, paymentReceived: true, readyForPublication: false, At);
        Refused("must both be confirmed", () => submission.SendPersonApplicationToPublication(5, At));
        // Only ReadyForPublication differs from the previous call, so the change list holds just
        // that field, with old and new values as the strings "false" and "true".
        var checks = submission.RecordPersonApplicationInvoicingChecks(5, paymentReceived: true, readyForPublication: true, At)!;
        Assert.Equal((PersonApplicationFieldNames.ReadyForPublication, "false", "true"),
            (checks.Changes.Single().Field, checks.Changes.Single().OldValue, checks.Changes.Single().NewValue));
        // Recording the same two values again is expected to return null, because there is no
        // change to log.
        Assert.Null(submission.RecordPersonApplicationInvoicingChecks(5, true, true, At));

        submission.SendPersonApplicationToPublication(5, At);
        Assert.Equal(PersonApplicationStage.AwaitingPublication, workflow.Stage);
        // Billing is locked once the stage reaches AwaitingPublication.
        Refused("Billing can be changed only before", () => submission.UpdatePersonApplicationBilling(5, Billing with { City = "Bergen" }, At));
        // A different employee (6) confirms publication, and that id is stored on the workflow.
        // The returned event still carries approval id 4711 from the approval step.
        var confirmed = submission.ConfirmPersonApplicationPublication(6, At);

        Assert.Equal((PersonApplicationStage.Completed, 6, 4711), (workflow.Stage, workflow.PublicationConfirmedByEmployeeId, confirmed.PersonApprovalId));
        // The log holds two InvoicingChecksUpdated events because the first, payment-only
        // recording also produced an event, even though sending was still refused.
        Assert.Equal(
            [EventType.Initialized, EventType.Approved, EventType.InvoicingChecksUpdated, EventType.InvoicingChecksUpdated,
                EventType.SentToPublication, EventType.PublicationConfirmed],
            workflow.Events.Select(e => e.EventType));
        // A second confirmation is refused because the stage is now Completed.
        Refused("Only applications awaiting publication", () => submission.ConfirmPersonApplicationPublication(6, At));
    }

    [Fact]
    public void InitializesWithoutBillingUntilBillingIsGiven()
    {
        // Backfill path: there is no billing and the workflow starts directly at
        // AwaitingInvoicing.
        var submission = NewPersonSubmission(null, PersonApplicationStage.AwaitingInvoicing);
        var workflow = submission.PersonWorkflow!;
        Assert.Equal(PersonApplicationStage.AwaitingInvoicing, workflow.Stage);
        // With no billing, the workflow holds a billing record whose fields are all null. `null!`
        // only silences nullable warnings for the non-nullable positions.
        Assert.Equal(new PersonApplicationBilling(null!, null!, null!, null!, null, null), workflow.Billing);

        // Readiness is set while payment stays unconfirmed, so that the later billing update has
        // something to reset.
        submission.RecordPersonApplicationInvoicingChecks(5, paymentReceived: false, readyForPublication: true, At);
        // Supplying billing changes five fields from null and also clears ReadyForPublication back
        // to false. Six changes result; the last billing field is null on both sides and is not
        // listed. Changes[3] is InvoiceCity, going from null to Oslo.
        var updated = submission.UpdatePersonApplicationBilling(5, Billing, At)!;

        Assert.Equal(Billing, workflow.Billing);
        Assert.False(workflow.ReadyForPublication);
        Assert.Equal(
            [
                PersonApplicationFieldNames.InvoiceTo, PersonApplicationFieldNames.InvoiceAddress,
                PersonApplicationFieldNames.InvoicePostalCode, PersonApplicationFieldNames.InvoiceCity,
                PersonApplicationFieldNames.InvoiceEmail, PersonApplicationFieldNames.ReadyForPublication,
            ],
            updated.Changes.Select(change => change.Field));
        Assert.Equal((null, "Oslo"), (updated.Changes[3].OldValue, updated.Changes[3].NewValue));
        // The same billing again yields null.
        Assert.Null(submission.UpdatePersonApplicationBilling(5, Billing, At));
    }

    [Fact]
    public void InitializesOnlyPersonApplicationsAndOnlyOnce()
    {
        var initialization = new PersonApplicationWorkflowInitialization(PersonApplicationStage.Received,
            PersonApplicationInitializationOrigin.NewSubmission, null, null, null, null, Billing, PersonApplicationIntakeNotificationState.Pending, 0);
        // NewSubmission() without a type is not a person application, so initialization is
        // refused.
        Refused("Only person applications", () => NewSubmission().InitializePersonWorkflow(initialization, At));
        // A second initialization is refused.
        Refused("already initialized", () => NewPersonSubmission(Billing).InitializePersonWorkflow(initialization, At));
        // Workflow actions on a person submission that was never initialized are refused.
        Refused("person workflow is not initialized", () => NewSubmission(ApprovalTypeId.Person).ConfirmPersonApplicationPublication(1, At));
    }

    [Fact]
    public void CorrectsTheApplicationTypeBeforeApproval()
    {
        var submission = NewPersonSubmission(Billing);
        // A whitespace-only reason is refused.
        Refused("A reason is required", () => submission.CorrectPersonApplicationType(5, "A", "A", "B", " ", At));
        // " a " against "A" counts as no difference, so values are trimmed and compared without
        // regard to case.
        Refused("must differ", () => submission.CorrectPersonApplicationType(5, "A", "A", " a ", "Typo", At));

        // Both the new type " B " and the comment " Typo " are stored trimmed.
        var corrected = submission.CorrectPersonApplicationType(5, "A", "A", " B ", " Typo ", At)!;
        Assert.Equal("B", submission.PersonWorkflow!.HandledApplicationType);
        Assert.Equal("Typo", corrected.Comment);
        Assert.Equal(new PersonApplicationFieldChange(PersonApplicationFieldNames.ApplicationType, "A", "B"),
            new PersonApplicationFieldChange(corrected.Changes[0].Field, corrected.Changes[0].OldValue, corrected.Changes[0].NewValue));

        // Correcting back to "a", which matches the first "A" ignoring case, clears
        // HandledApplicationType to null. A handled type is kept only while it differs from that
        // value.
        submission.CorrectPersonApplicationType(5, "A", "B", "a", "Back", At);
        Assert.Null(submission.PersonWorkflow.HandledApplicationType);

        submission.ApprovePersonApplication(5, 1, PersonApplicationCertificateHandoff.ExistingCertificate, null, At);
        // After approval, type corrections are refused.
        Refused("only before approval", () => submission.CorrectPersonApplicationType(5, "A", "A", "B", "Late", At));
    }

    [Fact]
    public void RejectsAReceivedApplication()
    {
        var submission = NewPersonSubmission(Billing);
        // A null reason is refused. The accepted reason " Missing exam " is stored trimmed.
        Refused("A rejection reason is required", () => submission.RejectPersonApplication(5, null, At));
        var rejected = submission.RejectPersonApplication(5, " Missing exam ", At);

        Assert.Equal((ApplicationStatus.Rejected, "Missing exam", PersonApplicationStage.Rejected),
            (submission.Status, submission.RejectionReason, submission.PersonWorkflow!.Stage));
        Assert.Equal(EventType.Rejected, rejected.EventType);
        // Once rejected, the submission can be neither approved nor have invoicing checks
        // recorded.
        Refused("Only received applications can be approved", () =>
            submission.ApprovePersonApplication(5, 1, PersonApplicationCertificateHandoff.NewCertificate, null, At));
        Refused("Invoicing checks can be recorded only", () => submission.RecordPersonApplicationInvoicingChecks(5, true, true, At));
        // ArchivedAt is set directly, and the expected refusal names archiving rather than the
        // stage.
        submission.ArchivedAt = At;
        Refused("Archived applications cannot be changed", () => submission.RejectPersonApplication(5, "Again", At));
    }

    [Fact]
    public void MigrationReviewMustBeResolvedWithAFittingStageFirst()
    {
        // Passing a migration review reason makes RequiresMigrationReview true. While it is set,
        // approval and billing changes are refused.
        var submission = NewPersonSubmission(Billing, migrationReviewReason: "Legacy status unclear");
        Assert.True(submission.PersonWorkflow!.RequiresMigrationReview);
        Refused("requires migration review", () =>
            submission.ApprovePersonApplication(5, 1, PersonApplicationCertificateHandoff.NewCertificate, null, At));
        Refused("requires migration review", () => submission.UpdatePersonApplicationBilling(5, Billing with { City = "Bergen" }, At));
        // An empty explanation is refused.
        Refused("Explain how", () => submission.ResolvePersonApplicationMigration(5, PersonApplicationStage.Received, "", At));
        // Completed and Rejected do not match this submission, which is still Received and has no
        // processed approval id, so both are refused.
        Refused("does not match", () => submission.ResolvePersonApplicationMigration(5, PersonApplicationStage.Completed, "Done", At));
        Refused("does not match", () => submission.ResolvePersonApplicationMigration(5, PersonApplicationStage.Rejected, "Done", At));

        // Resolving to Received with a trimmed comment clears the flag, and approval then
        // succeeds.
        var resolved = submission.ResolvePersonApplicationMigration(5, PersonApplicationStage.Received, " Checked ", At);
        Assert.Equal((EventType.MigrationResolved, "Checked"), (resolved.EventType, resolved.Comment));
        Assert.False(submission.PersonWorkflow.RequiresMigrationReview);
        submission.ApprovePersonApplication(5, 1, PersonApplicationCertificateHandoff.NewCertificate, null, At);
        // Resolving again is refused once no review is pending.
        Refused("does not require migration review", () =>
            submission.ResolvePersonApplicationMigration(5, PersonApplicationStage.AwaitingInvoicing, "Again", At));

        // With ProcessedApprovalId set, AwaitingPublication is accepted. Which stages fit depends
        // on the submission's own state.
        var linked = NewPersonSubmission(Billing, migrationReviewReason: "Certificate exists");
        linked.ProcessedApprovalId = 9;
        linked.ResolvePersonApplicationMigration(5, PersonApplicationStage.AwaitingPublication, "Linked", At);
        Assert.Equal(PersonApplicationStage.AwaitingPublication, linked.PersonWorkflow!.Stage);
    }

    [Fact]
    public void IntakeNotificationIsSettledOnceStagedOrNotApplicable()
    {
        var workflow = NewPersonSubmission(Billing).PersonWorkflow!;
        // Suppressed does not settle the notification, because the later Staged call still
        // succeeds.
        workflow.MarkIntakeNotification(PersonApplicationIntakeNotificationState.Suppressed, "Mail down", At);
        // The 600-character detail is cut to 500, and the update time follows the call time (At
        // plus one hour).
        workflow.MarkIntakeNotification(PersonApplicationIntakeNotificationState.Staged, new string('x', 600), At.AddHours(1));
        Assert.Equal((PersonApplicationIntakeNotificationState.Staged, 500, At.AddHours(1)),
            (workflow.IntakeNotificationState, workflow.IntakeNotificationDetail!.Length, workflow.IntakeNotificationUpdatedAt));
        // Once Staged, any further mark is refused.
        Refused("already been settled", () => workflow.MarkIntakeNotification(PersonApplicationIntakeNotificationState.Pending, null, At));

        // NotApplicable given at initialization counts as settled as well.
        var notApplicable = NewPersonSubmission(Billing, intake: PersonApplicationIntakeNotificationState.NotApplicable).PersonWorkflow!;
        Refused("already been settled", () => notApplicable.MarkIntakeNotification(PersonApplicationIntakeNotificationState.Staged, null, At));
    }
}
