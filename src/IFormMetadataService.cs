using System.Collections.ObjectModel;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Holds the edition form of each configured type and exports them for the client.
/// </summary>
public interface IFormMetadataService
{
    /// <summary>
    /// Gets a copy of the form definitions registered so far.
    /// </summary>
    Collection<FormMetadata> FormMetadataList { get; }

    /// <summary>
    /// Translates every form into its client shape.
    /// </summary>
    List<ClientFormMetadata> ExportMetadata();

    /// <summary>
    /// Returns the data contract names of the types shown as drop-down lists.
    /// </summary>
    ReadOnlyCollection<string> ExportDropDownListTypes();

    /// <summary>
    /// Gets the client form of a type, if one is registered.
    /// </summary>
    bool TryGetFormMetadata(Type entityType, out ClientFormMetadata? metadata);

    /// <summary>
    /// Returns every required field of every form.
    /// </summary>
    List<ClientFormMetadataField> ExportRequiredMetadata();

    /// <summary>
    /// Returns a typed builder for the form of <typeparamref name="T" />, creating the form on first use.
    /// </summary>
    FormMetadataBuilder<T> ForType<T>(AllFieldsBehavior allFieldsBehavior) where T : class;
}
