/*
 * Represents a product group in a tree linked by Parent, with paths built from Name or EnName and
 * a walk up to the root.
 */
namespace CertAdmin.Domain.Model;

public class ProductGroup
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int? ParentId { get; set; }
    public ProductGroup Parent { get; set; }

    /// <summary>
    /// Joins names from this group up to the root, leaf first: C under B under A gives "C / B / A".
    /// </summary>
    public string Path
    {
        get
        {
            var path = "";
            var group = this;
            while (group != null)
            {
                path += (group != this ? " / " : "") + group.Name;
                group = group.Parent;
            }
            return path;
        }
    }

    /// <summary>
    /// Same walk as Path, using EnName; a null EnName adds an empty segment.
    /// </summary>
    public string EnPath
    {
        get
        {
            var path = "";
            var group = this;
            while (group != null)
            {
                path += (group != this ? " / " : "") + group.EnName;
                group = group.Parent;
            }
            return path;
        }
    }

    public string EnName { get; set; }

    /// <summary>
    /// Yields this group, then each ancestor, stopping at the first null Parent.
    /// </summary>
    public IEnumerable<ProductGroup> Hierarchy()
    {
        yield return this;
        if (Parent != null)
        foreach (var p in Parent.Hierarchy())
            yield return p;
    }
}
