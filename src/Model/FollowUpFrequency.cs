/*
 * Plain data record holding an Id, an optional Name, and integer Frequency and Interval values.
 */
namespace CertAdmin.Domain.Model;

public class FollowUpFrequency
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public int Frequency { get; set; }
    public int Interval { get; set; }
}
