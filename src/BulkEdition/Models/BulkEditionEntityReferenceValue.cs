/*
 * Pairs an optional Guid with an optional name, serialized under the "reference" discriminator.
 */
namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

public record BulkEditionEntityReferenceValue(Guid? Value, string? Name) : BulkEditionObjectValue;
