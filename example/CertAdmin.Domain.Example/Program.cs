/*
 * Runs one person application through its workflow, from a new submission to confirmed
 * publication, and prints each returned event's type next to the workflow's stage. It then shows
 * that sending the application to publication a second time is refused with
 * ApplicationWorkflowException.
 */
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;

var now = DateTime.UtcNow;
var submission = new ApplicationSubmission
{
    Id = Guid.NewGuid(),
    ApprovalTypeId = ApprovalTypeId.Person,
    SubmissionNumber = "P-2026-0001",
};

submission.InitializePersonWorkflow(
    new PersonApplicationWorkflowInitialization(
        PersonApplicationStage.Received,
        PersonApplicationInitializationOrigin.NewSubmission,
        MigrationReviewReason: null,
        ApplicantName: "Kari Nordmann",
        EmployerName: "Bygg AS",
        EmployerOrganizationNumber: "912345678",
        new PersonApplicationBilling("Bygg AS", "Storgata 1", "0155", "Oslo", "faktura@bygg.no", "PO-17"),
        PersonApplicationIntakeNotificationState.Pending,
        WorkflowVersion: 0),
    now);
// InitializePersonWorkflow has just run, so PersonWorkflow is treated as set. Print reads its
// Stage after every step.
var workflow = submission.PersonWorkflow!;
Print(workflow.Events[^1]);

Print(submission.ApprovePersonApplication(7, 4711, PersonApplicationCertificateHandoff.NewCertificate, "New certificate", now));
// The null-forgiving operator is needed because this step's return type allows null.
Print(submission.RecordPersonApplicationInvoicingChecks(7, paymentReceived: true, readyForPublication: true, now)!);
Print(submission.SendPersonApplicationToPublication(7, now));
Print(submission.ConfirmPersonApplicationPublication(7, now));

try
{
    submission.SendPersonApplicationToPublication(7, now);
}
catch (ApplicationWorkflowException exception)
{
    Console.WriteLine($"Refused: {exception.Message}");
}

void Print(PersonApplicationWorkflowEvent workflowEvent) =>
    Console.WriteLine($"{workflowEvent.EventType,-22} stage {workflow.Stage}");
