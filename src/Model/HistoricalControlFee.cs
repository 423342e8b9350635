/*
 * Records a project's control fee amount and the date it stays valid until.
 */
namespace CertAdmin.Domain.Model;

public class HistoricalControlFee
{
     public int Id { get; set; }
    public Project Project { get; set; } = null!;
    public int ProjectId { get; set; }
    public int ControlFee { get; set; }
    public DateTime ValidToDate { get; set; }
}
