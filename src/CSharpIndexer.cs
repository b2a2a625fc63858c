/*
 * Reads one C# source file named by the first command-line argument, parses it with Roslyn and
 * prints a JSON summary of its declarations, using directives and method calls to standard output.
 * Main wraps Parse so that any failure still yields JSON, with only the error message filled in.
 * Parse makes one pass over the syntax tree in document order, so every list in the result keeps
 * source order, and names come from a semantic model built on that single tree.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Calsalor.CSharpIndexer;

/// <summary>
/// One invocation found in the source; offsets are character positions with an exclusive end, and
/// Parse never sets TargetSymbolKey or Metadata.
/// </summary>
public class CliReference
{
    [JsonPropertyName("sourceStart")]
    public int SourceStart { get; set; }

    [JsonPropertyName("sourceEnd")]
    public int SourceEnd { get; set; }

    [JsonPropertyName("refName")]
    public string RefName { get; set; }

    [JsonPropertyName("receiverName")]
    public string? ReceiverName { get; set; }

    [JsonPropertyName("arity")]
    public int? Arity { get; set; }

    [JsonPropertyName("containerQualifiedName")]
    public string? ContainerQualifiedName { get; set; }

    [JsonPropertyName("refKind")]
    public string RefKind { get; set; } = "call";

    [JsonPropertyName("targetSymbolKey")]
    public string? TargetSymbolKey { get; set; }

    [JsonPropertyName("metadata")]
    public Dictionary<string, object>? Metadata { get; set; }
}

public class CliParseResult
{
    [JsonPropertyName("nodes")]
    public List<CliNode> Nodes { get; set; } = new();

    [JsonPropertyName("imports")]
    public List<CliImport> Imports { get; set; } = new();

    [JsonPropertyName("importBindings")]
    public List<CliImportBinding> ImportBindings { get; set; } = new();

    [JsonPropertyName("references")]
    public List<CliReference> References { get; set; } = new();

    [JsonPropertyName("modulePublic")]
    public List<string> ModulePublic { get; set; } = new();

    /// <summary>
    /// Parse never assigns this, so it serializes as null.
    /// </summary>
    [JsonPropertyName("explicitExports")]
    public List<string>? ExplicitExports { get; set; }

    [JsonPropertyName("error")]
    public string? Error { get; set; }
}

public class CliNode
{
    [JsonPropertyName("kind")]
    public string Kind { get; set; }

    [JsonPropertyName("qualifiedName")]
    public string QualifiedName { get; set; }

    [JsonPropertyName("sourceStart")]
    public int SourceStart { get; set; }

    [JsonPropertyName("sourceEnd")]
    public int SourceEnd { get; set; }
}

public class CliImport
{
    [JsonPropertyName("source")]
    public string Source { get; set; }
}

public class CliImportBinding
{
    [JsonPropertyName("localName")]
    public string LocalName { get; set; }

    [JsonPropertyName("importedName")]
    public string ImportedName { get; set; }
}

public static class Program
{
    public static void Main(string[] args)
    {
        CliParseResult result;
        // A missing argument, an unreadable file or any exception from Parse lands in the catch
        // below, so stdout always gets one JSON object.
        try
        {
            result = Parse(File.ReadAllText(args[0]));
        }
        catch (Exception e)
        {
            result = new CliParseResult { Error = e.Message };
        }
        Console.WriteLine(JsonSerializer.Serialize(result));
    }

    public static CliParseResult Parse(string source)
    {
        var tree = CSharpSyntaxTree.ParseText(source);
        // The compilation holds only this tree and no assembly references, so symbols are resolved
        // against this one file.
        var model = CSharpCompilation.Create(null, new[] { tree }).GetSemanticModel(tree);
        var result = new CliParseResult();
        foreach (var node in tree.GetRoot().DescendantNodes())
        {
            if (node is UsingDirectiveSyntax u)
            {
                // Aliased usings such as using J = System.Text.Json go to ImportBindings with
                // LocalName J; all others, static ones included, go to Imports.
                if (u.Alias == null)
                    result.Imports.Add(new CliImport { Source = u.NamespaceOrType.ToString() });
                else
                    result.ImportBindings.Add(new CliImportBinding { LocalName = u.Alias.Name.ToString(), ImportedName = u.NamespaceOrType.ToString() });
            }
            else if (node is MemberDeclarationSyntax m && model.GetDeclaredSymbol(m) is { } symbol)
            {
                var name = symbol.ToDisplayString();
                // Kind is the symbol kind name, for example Method or NamedType, and the start
                // offset skips leading trivia.
                result.Nodes.Add(new CliNode { Kind = symbol.Kind.ToString(), QualifiedName = name, SourceStart = m.SpanStart, SourceEnd = m.Span.End });
                // Only the member's own modifier counts, so a public method inside an internal
                // class is still listed.
                if (symbol.DeclaredAccessibility == Accessibility.Public)
                    result.ModulePublic.Add(name);
            }
            else if (node is InvocationExpressionSyntax call)
            {
                // For list.Add(x) this gives RefName Add, ReceiverName list and Arity 1, counting
                // arguments written at the call; for Foo(x, y) RefName is Foo and ReceiverName is
                // null. Nested calls are visited too, each adding its own reference.
                var access = call.Expression as MemberAccessExpressionSyntax;
                result.References.Add(new CliReference
                {
                    SourceStart = call.SpanStart,
                    SourceEnd = call.Span.End,
                    RefName = (access?.Name ?? call.Expression).ToString(),
                    ReceiverName = access?.Expression.ToString(),
                    Arity = call.ArgumentList.Arguments.Count,
                    ContainerQualifiedName = model.GetEnclosingSymbol(call.SpanStart)?.ToDisplayString()
                });
            }
        }
        return result;
    }
}
