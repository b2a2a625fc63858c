using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Calsalor.CSharpIndexer;

/// <summary>
/// One reference found in a file; SourceStart and SourceEnd give its position in the source text.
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

    /// <summary>
    /// Defaults to "call" when a reference is created without a kind, so any other kind has to be
    /// set explicitly.
    /// </summary>
    [JsonPropertyName("refKind")]
    public string RefKind { get; set; } = "call";

    [JsonPropertyName("targetSymbolKey")]
    public string? TargetSymbolKey { get; set; }

    [JsonPropertyName("metadata")]
    public Dictionary<string, object>? Metadata { get; set; }
}

/// <summary>
/// Lists start empty, so a result holding only Error still serializes them as [] and not null.
/// </summary>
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
    /// Nullable, unlike the other lists, so a file without explicit exports can be told apart from
    /// one whose export list is empty.
    /// </summary>
    [JsonPropertyName("explicitExports")]
    public List<string>? ExplicitExports { get; set; }

    [JsonPropertyName("error")]
    public string? Error { get; set; }
}
