/*
 * Lists application workflow event kinds; JSON holds member names, so renaming a member changes
 * the serialized output.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Domain.Utility;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ApplicationWorkflowEventType
{
    ForwardedToHeadOfResearch,
    ForwardedToProjectLeaders,
    ReturnedToSic,
    ReturnedToHeadOfResearch,
    Rejected,
    Archived,
    Restored,
    Transferred,
    ApprovalUnlinked,
}
