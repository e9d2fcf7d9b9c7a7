/*
 * Base for structured values, which System.Text.Json serializes as the base type with a "$type"
 * discriminator of "reference" or "object".
 */
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

[JsonDerivedType(typeof(BulkEditionEntityReferenceValue), "reference")]
[JsonDerivedType(typeof(BulkEditionDictionaryValue), "object")]
public abstract record BulkEditionObjectValue;
