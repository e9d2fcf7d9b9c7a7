using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
///     Extensions for <see cref="IFormMetadataService" />
/// </summary>
[ExcludeFromCodeCoverage]
public static class FormMetadataServiceExtension
{
    /// <summary>
    ///     Check auto-generated edition forms coherency.
    /// </summary>
    /// <param name="service">The service.</param>
    /// <param name="modelMetadata">The model metadata.</param>
    public static void CheckRequiredObject(
        this IFormMetadataService service, IModelMetadata modelMetadata)
    {
        ValidationHelper.IsNotNull(service);
        ValidationHelper.IsNotNull(modelMetadata);

        // This is the set of CLR full names of every field marked required in any form.
        var requiredFieldTypeNames = service.ExportRequiredMetadata().Select(p => p.FieldClrTypeFullName);

        // Absence of objects creation rules may generate runtime exceptions potentially early in the versioning process
        var typesWithoutCreationRule = modelMetadata.Types
            .Where(p => p.ClrType.IsAbstract && (p.DerivedTypes == null || p.DerivedTypes.Count == 0))
            .Select(p => p.ClrType.FullName!)
            .ToList()
            .Where(p => requiredFieldTypeNames.Contains(p)).ToList();

        // All offending type names are reported together in one exception.
        if (typesWithoutCreationRule.Count > 0)
            throw new InvalidOperationException("This version does not have a registered object for the abstract implementation : " +
                                                string.Join(", ", typesWithoutCreationRule));
    }
}
