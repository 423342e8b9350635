/*
 * Lists application review stages from SicReview onward, written to JSON by member name.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Domain.Utility;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ApplicationReviewStage
{
    SicReview,
    HeadOfResearchReview,
    ProjectLeaderReview,
    Transferred,
    Rejected,
    Archived
}
