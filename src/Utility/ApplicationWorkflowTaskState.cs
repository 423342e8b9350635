/*
 * Workflow task states, implicitly valued 0 to 3 in declaration order.
 */
namespace CertAdmin.Domain.Utility;

public enum ApplicationWorkflowTaskState
{
    Open,
    Completed,
    Cancelled,
    Waiting,
}
