/*
 * One xUnit test feeds Program.Parse a tiny source and checks imports, alias bindings, public
 * types and call references.
 */
using Xunit;

namespace Calsalor.CSharpIndexer;

public class ParseTests
{
    [Fact]
    public void IndexesUsingsPublicTypesAndCalls()
    {
        var result = Program.Parse("using System; using C = System.Console; namespace N { public class A { void F() { G(); } void G() { } } }");
        // The aliased using appears only among bindings, so Imports holds just "System".
        Assert.Equal("System", Assert.Single(result.Imports).Source);
        var binding = Assert.Single(result.ImportBindings);
        Assert.Equal(("C", "System.Console"), (binding.LocalName, binding.ImportedName));
        Assert.Contains("N.A", result.ModulePublic);
        // Only F's call to G is a reference, tagged with F's namespace-and-class-qualified name.
        Assert.Equal("N.A.F()", Assert.Single(result.References).ContainerQualifiedName);
    }
}
