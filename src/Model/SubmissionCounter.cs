/*
 * Pairs a year with the last number recorded for that year.
 */
namespace CertAdmin.Domain.Model;

public class SubmissionCounter
{
    public int Year { get; set; }
    public int LastNumber { get; set; }
}
