/*
 * Imports tabular file rows as entities. GetMappingConfiguration pairs the file's header columns
 * with a tree of mappable fields inspected from a model entity. ImportFile takes a possibly edited
 * copy of that tree. For each row it clones the model entity and walks the tree recursively,
 * parsing mapped cells into property values. It then validates the entity and gathers failure
 * messages in a list that is shared across calls.
 */
#nullable enable

namespace Lordetro.Em2s.Configuration.Services
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.Json;
    using FendaVia.Em2s;
    using FendaVia.Em2s.Configuration;
    using FendaVia.Em2s.Metadata;
    using Lordetro;

    public sealed class MassImport
    {
        private readonly IConfigurationApplication application;
        private readonly IModelMetadata modelMetadata;
        private readonly IMassImportFileReader fileReader;
        /// <summary>
        /// Cleared at the start of each ImportFile so an earlier import on the same instance does
        /// not leak errors into a later result; MassImportResult copies it into its own array.
        /// </summary>
        private readonly List<string> errors = new List<string>();

        public MassImport(IConfigurationApplication application, IModelMetadata modelMetadata, IMassImportFileReader fileReader)
        {
            this.application = application;
            this.modelMetadata = modelMetadata;
            this.fileReader = fileReader;
        }

        /// <summary>
        /// The returned columns come from the file's header and the mapping from the model entity's
        /// current shape; the caller edits MappedColumn and IsInput before passing it to
        /// ImportFile.
        /// </summary>
        public MassImportMappingConfiguration GetMappingConfiguration(MassImportFileContent fileContent, IEntityBase entityModel)
        {
            return new MassImportMappingConfiguration(
                this.fileReader.GetColumns(fileContent),
                MassImportEntityInspector.Inspect(this.modelMetadata, entityModel));
        }

        public MassImportResult ImportFile(MassImportFileContent fileContent, EntityBase entityModel, MassImportMappingConfiguration configuration)
        {
            ArgumentValidation.IsNotNull(fileContent, nameof(fileContent));
            ArgumentValidation.IsNotNull(entityModel, nameof(entityModel));
            ArgumentValidation.IsNotNull(configuration, nameof(configuration));

            this.errors.Clear();

            // With the CSV reader the header row is already removed, so each element here is one
            // data row.
            var rows = this.fileReader.GetRows(fileContent);
            var entities = new List<IEntityBase>();
            foreach (var row in rows)
            {
                // Each row starts from its own clone of the model, so cells left blank keep
                // whatever the model entity holds.
                var entity = EntityHelper.Clone(entityModel, this.modelMetadata);
                this.ProcessRow(configuration.Mapping, row, entity);

                // Entities are kept even when validation fails; their messages go to the error
                // list, which does not record the row they came from.
                entities.Add(entity);

                // Only Failure errors are collected; any other ObjectValidationErrorType is
                // ignored.
                var entityErrors = entity.Validate(this.application)
                    .Errors.Where(e => e.Type == ObjectValidationErrorType.Failure)
                    .Select(e => e.Message);
                this.errors.AddRange(entityErrors);
            }

            return new MassImportResult(this.modelMetadata, entities, this.errors);
        }

        /// <summary>
        /// Applies one level of mappings to target, then recurses into child objects with the same
        /// row.
        /// </summary>
        private void ProcessRow(MassImportEntityFieldMapping[] mappings, string[] row, object target)
        {
            var targetTypeMetadata = this.modelMetadata.GetTypeMetadata(target.GetType());

            foreach (var mapping in mappings)
            {
                // Matches on the CLR property name first and falls back to the data member name,
                // which is what MassImportEntityFieldMapping stores. SingleOrDefault throws if two
                // properties share the name.
                var property = targetTypeMetadata.Properties.SingleOrDefault(p => p.Name == mapping.PropertyName);
                if (property == null)
                {
                    property = targetTypeMetadata.Properties.SingleOrDefault(p => p.DataMemberName == mapping.PropertyName);
                }

                if (property != null)
                {
                    if (mapping.IsInput && mapping.MappedColumn is { })
                    {
                        var columnValue = row[mapping.MappedColumn.Index];

                        // Blank or whitespace cells are skipped rather than written, so the
                        // property keeps its cloned value.
                        if (!string.IsNullOrWhiteSpace(columnValue))
                        {
                            // When parsing fails or the type is unsupported, ParseValue returns
                            // null and that null is passed to SetValue.
                            property.SetValue(target, this.ParseValue(property, columnValue));
                        }
                    }

                    // Children are applied to the object the property currently holds; if that
                    // object is null the whole subtree is skipped.
                    if (mapping.Children is { Length: > 0 })
                    {
                        var instance = property.GetValue(target);
                        if (instance is { })
                        {
                            this.ProcessRow(mapping.Children, row, instance);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nullable types are unwrapped first, so an int? property parses as int. Unhandled types
        /// such as enums or Guid fall through to null.
        /// </summary>
        private object? ParseValue(PropertyMetadata property, string columnValue)
        {
            var type = Nullable.GetUnderlyingType(property.Type.ClrType) ?? property.Type.ClrType;

            if (type == typeof(string))
            {
                return columnValue;
            }
            else if (type == typeof(double))
            {
                // Numbers are tried in the current culture first. With an en-US current culture,
                // "12,5" parses as 125 because NumberStyles.Any allows thousands separators, so
                // the invariant attempt never runs.
                return this.ParseWithCultures<double>(double.TryParse, columnValue);
            }
            else if (type == typeof(float))
            {
                return this.ParseWithCultures<float>(float.TryParse, columnValue);
            }
            else if (type == typeof(int))
            {
                return this.ParseWithCultures<int>(int.TryParse, columnValue);
            }
            else if (type == typeof(long))
            {
                return this.ParseWithCultures<long>(long.TryParse, columnValue);
            }
            else if (type == typeof(byte))
            {
                return this.ParseWithCultures<byte>(byte.TryParse, columnValue);
            }
            else if (type == typeof(decimal))
            {
                return this.ParseWithCultures<decimal>(decimal.TryParse, columnValue);
            }
            else if (type == typeof(DateTime))
            {
                if (DateTime.TryParse(columnValue, CultureInfo.CurrentCulture, DateTimeStyles.None, out var dateTime))
                {
                    return dateTime;
                }
                // The invariant culture is only tried when the current culture fails; if both
                // fail, control falls through to the final null.
                if (DateTime.TryParse(columnValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
                {
                    return dateTime;
                }
            }
            else if (type == typeof(TimeSpan))
            {
                if (TimeSpan.TryParse(columnValue, CultureInfo.CurrentCulture, out var timeSpan))
                {
                    return timeSpan;
                }
                if (TimeSpan.TryParse(columnValue, CultureInfo.InvariantCulture, out timeSpan))
                {
                    return timeSpan;
                }
            }
            else if (type == typeof(bool))
            {
                // Only "1" or "true" in any letter case gives true. Any other text gives false
                // rather than null, so "yes" imports as false.
                return columnValue.Equals("1", StringComparison.OrdinalIgnoreCase) ||
                   columnValue.Equals("true", StringComparison.OrdinalIgnoreCase);
            }

            return null;
        }

        /// <summary>
        /// Tries the current culture, then the invariant culture, and boxes the first success. It
        /// returns null when both fail; for example, "300" for a byte overflows in both cultures.
        /// </summary>
        private object? ParseWithCultures<TValue>(TryParseDelegate<TValue> tryParse, string columnValue)
        {
            if (tryParse.Invoke(columnValue, NumberStyles.Any, CultureInfo.CurrentCulture, out var result))
            {
                return result;
            }
            if (tryParse.Invoke(columnValue, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Matches the shape of the numeric TryParse overloads that take NumberStyles and a format
        /// provider, so method groups such as int.TryParse convert to it.
        /// </summary>
        private delegate bool TryParseDelegate<TValue>(string s, NumberStyles style, IFormatProvider provider, out TValue result);
    }
}
