/*
 * Tests smaller approval records: replacing a person approval's scopes, coverage and duplicate
 * links, product group paths, and by-name JSON for enums.
 */
using System.Text.Json;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using static CertAdmin.Domain.Tests.ApplicationReviewTests;

namespace CertAdmin.Domain.Tests;

public class ApprovalRecordTests
{
    [Fact]
    public void ReplacesPersonApprovalScopes()
    {
        var scopes = new List<PersonApprovalScope> { new() { ScopeId = 1, PersonApprovalId = 9 }, new() { ScopeId = 2, PersonApprovalId = 9 } };
        // Existing scopes are 1 and 2. The request [2, 3, 3, 0, -1] adds 3 once, ignores the
        // non-positive ids and removes 1. It also rewrites the passed list in place to [2, 3].
        var change = PersonApproval.ReplaceScopes(9, scopes, [2, 3, 3, 0, -1]);

        Assert.Equal([(3, 9)], change.Added.Select(scope => (scope.ScopeId, scope.PersonApprovalId)));
        Assert.Equal([1], change.Removed.Select(scope => scope.ScopeId));
        Assert.Equal([2, 3], scopes.Select(scope => scope.ScopeId));
        // The same set in another order changes nothing and returns the shared None instance. Null
        // removes every scope.
        Assert.Same(PersonApprovalScopeChange.None, PersonApproval.ReplaceScopes(9, scopes, [3, 2]));

        var cleared = PersonApproval.ReplaceScopes(9, scopes, null);
        Assert.Equal([2, 3], cleared.Removed.Select(scope => scope.ScopeId));
        Assert.Empty(scopes);
    }

    [Fact]
    public void LinksCoveringAndDuplicateApprovals()
    {
        var coverage = ApprovalCoverage.Create(1, 2, "Covers", false, "kari", At);
        // Updating details changes only the comment and the active flag; the creator and creation
        // time stay as created.
        coverage.UpdateDetails("Covers all sizes", true);
        Assert.Equal((1, 2, "Covers all sizes", true, "kari", At), (coverage.CoveringApprovalId,
            coverage.CoveredCertificateId, coverage.Comment, coverage.IsActive, coverage.CreatedBy, coverage.CreatedDate));

        var duplicate = ApprovalDuplicate.Create(1, 3, null, "ola", At);
        duplicate.UpdateComment("Same product");
        Assert.Equal((1, 3, "Same product", "ola", At), (duplicate.MainCertificateId,
            duplicate.DuplicateCertificateId, duplicate.Comment, duplicate.CreatedBy, duplicate.CreatedDate));
    }

    [Fact]
    public void ProductGroupPathsRunFromTheGroupToItsRoot()
    {
        var root = new ProductGroup { Id = 1, Name = "Bygg", EnName = "Building" };
        var roof = new ProductGroup { Id = 2, Name = "Tak", EnName = "Roof", Parent = root };
        var tiles = new ProductGroup { Id = 3, Name = "Takstein", EnName = "Roof tiles", Parent = roof };

        // Paths join names from the group up to its root with " / ", and Hierarchy lists the group
        // itself first.
        Assert.Equal("Takstein / Tak / Bygg", tiles.Path);
        Assert.Equal("Roof tiles / Roof / Building", tiles.EnPath);
        Assert.Equal("Bygg", root.Path);
        Assert.Equal([tiles, roof, root], tiles.Hierarchy());
    }

    [Fact]
    public void EnumsAreWrittenAndReadByName()
    {
        // Default serializer options are used, so the by-name form must come from the enum types
        // themselves.
        Assert.Equal("\"TransferredToCertAdmin\"", JsonSerializer.Serialize(ApplicationStatus.TransferredToCertAdmin));
        Assert.Equal("{\"Type\":\"Person\"}", JsonSerializer.Serialize(new { Type = ApprovalTypeId.Person }));
        Assert.Equal(ApprovalTypeId.PS, JsonSerializer.Deserialize<ApprovalTypeId>("\"PS\""));
        Assert.Equal(PersonApplicationStage.AwaitingPublication, JsonSerializer.Deserialize<PersonApplicationStage>("\"AwaitingPublication\""));
    }
}
