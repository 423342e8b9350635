/*
 * Records one access request for a company: the requesting person, the name, contact and company
 * details entered as text, a justification, Kind and Status values, and the submission time.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class AccessRequest
{
    public Guid Id { get; set; }
    public string RequestNumber { get; set; } = null!;
    public AccessRequestKind Kind { get; set; }
    public int CompanyId { get; set; }
    public Company Company { get; set; } = null!;
    public int RequestedByPersonId { get; set; }
    public Person RequestedByPerson { get; set; } = null!;
    public string RequestedName { get; set; } = null!;
    public string RequestedEmail { get; set; } = null!;
    public string RequestedPhone { get; set; } = null!;
    public string RequestedTitle { get; set; } = null!;
    public string RequestedCompanyName { get; set; } = null!;
    public string RequestedOrgNumber { get; set; } = null!;
    public string Justification { get; set; } = null!;
    public AccessRequestStatus Status { get; set; }
    public DateTime SubmittedAt { get; set; }
    /// <summary>
    /// The decision fields and TargetPersonId are nullable, so a request can be stored before a
    /// decision or a target person is known.
    /// </summary>
    public DateTime? DecidedAt { get; set; }
    public int? DecidedByEmployeeId { get; set; }
    public Employee? DecidedByEmployee { get; set; }
    public string DecisionNote { get; set; } = null!;
    public int? TargetPersonId { get; set; }
    public Person? TargetPerson { get; set; }
}
