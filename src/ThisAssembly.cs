using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Provides access to some MSBuild properties as constants.
/// </summary>
[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.7.115.8147")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    /// <summary>
    /// The value of the $(AssemblyName) property.
    /// </summary>
    internal const string AssemblyName = "Telvalor.Extensions.Logging.Kafka";

    /// <summary>
    /// The value of the $(AssemblyInformationalVersion) property.
    /// </summary>
    internal const string AssemblyInformationalVersion = "1.0.8+cc50e81368";

    /// <summary>
    /// The value of the $(AssemblyFileVersion) property.
    /// </summary>
    internal const string AssemblyFileVersion = "1.0.8.52304";

    /// <summary>
    /// The value of the $(AssemblyVersion) property.
    /// </summary>
    internal const string AssemblyVersion = "1.0.0.0";

    /// <summary>
    /// The value of the $(AssemblyTitle) property.
    /// </summary>
    internal const string AssemblyTitle = "Telvalor.Extensions.Logging.Kafka";

    /// <summary>
    /// The value of the $(Configuration) property.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// The value of the $(RootNamespace) property.
    /// </summary>
    internal const string RootNamespace = "Telvalor.Extensions.Logging.Kafka";

    /// <summary>
    /// Gets the date of the last git commit (or the current time if undetermined).
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(638980289570000000L, DateTimeKind.Utc);

    /// <summary>
    /// Gets the date of the last git commit by <em>author</em> (or the current time if undetermined).
    /// </summary>
    internal static readonly DateTime GitCommitAuthorDate = new DateTime(638980289570000000L, DateTimeKind.Utc);

    /// <summary>
    /// The value of the $(GitCommitId) property.
    /// </summary>
    internal const string GitCommitId = "cc50e81368342965186b88cbe7e533cd4d1fa83f";

    /// <summary>
    /// The value of the $(IsPublicRelease) property.
    /// </summary>
    internal const bool IsPublicRelease = true;

    /// <summary>
    /// The value of the $(IsPrerelease) property.
    /// </summary>
    internal const bool IsPrerelease = false;
}
