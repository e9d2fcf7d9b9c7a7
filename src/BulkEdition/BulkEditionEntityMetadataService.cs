/*
 * Builds the columns of a bulk edit grid for a CLR type from the column converter configuration,
 * each with a getter that turns an object's value into a JsonElement and a setter that writes a
 * JsonElement back. GetColumnsMetadata starts at ExtractObjectProperties, which asks
 * GetColumnConverterMetadata for the configured members of the type and its base types, then sorts
 * each member into a simple, entity reference, collection or nested object column, recursing into
 * nested objects. Entity types also get one column per attached property type. Nested object and
 * attached property columns serialize as a dictionary of child values through
 * CreateObjectValueJson, and their setters write back only the keys present in the incoming JSON.
 * Separate lookups read display names and additional reference properties from the time series
 * views, and results are cached in concurrent dictionaries for the life of the service.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s.Configuration.Services.BulkEdition.Models;
using ReflectionHelper = FendaVia.Em2s.ReflectionHelper;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition;

public class BulkEditionEntityMetadataService
{
  private IModelMetadata modelMetadata;
  private IEntityExtensionService entityExtensionService;

  /// <summary>
  /// Shared by every getter and setter here. Only PropertyNamingPolicy is set, so dictionary keys
  /// built from member names keep their exact casing, which the setters' case-sensitive
  /// TryGetProperty lookups rely on.
  /// </summary>
  internal static readonly JsonSerializerOptions JsonSerializerOptionsDefault = new()
  {
    PropertyNamingPolicy = JsonNamingPolicy.CamelCase
  };

  /// <summary>
  /// Converter members per data contract full name, already merged over the type's base types;
  /// filled by GetColumnConverterMetadata.
  /// </summary>
  private readonly ConcurrentDictionary<string, IReadOnlyCollection<MassEditMetadataBase.MassEditMetadataMember>>
    metadataMembersByType;

  /// <summary>
  /// Finished columns per CLR type, reused by later GetColumnsMetadata calls and by nested
  /// extractions of the same type.
  /// </summary>
  private readonly ConcurrentDictionary<Type, IReadOnlyCollection<BulkEditionProperty>> propertyByType;
  /// <summary>
  /// The builder context is asked for configuration only on first use, not in the constructor; with
  /// the default Lazy mode the factory runs once even under concurrent first access.
  /// </summary>
  private readonly Lazy<MassEditConfiguration> configuration;

  /// <summary>
  /// Display names per configured type name, filled all at once under a lock in
  /// GetDataMemberCustomDisplayName.
  /// </summary>
  private readonly ConcurrentDictionary<string, IReadOnlyCollection<BulkEditionPropertyDisplayName>>
    propertiesDisplayNameByType;

  /// <summary>
  /// Resolved additional properties per data contract name; only types found in the configuration
  /// are stored.
  /// </summary>
  private readonly ConcurrentDictionary<string, IReadOnlyCollection<PropertyMetadata>> additionalPropertiesByType;

  public BulkEditionEntityMetadataService(IModelMetadata modelMetadata,
    IMassEditionBuilderContext massEditionBuilderContext,
    IEntityExtensionService entityExtensionService)
  {
    this.modelMetadata = modelMetadata;
    this.entityExtensionService = entityExtensionService;
    this.metadataMembersByType =
      new ConcurrentDictionary<string, IReadOnlyCollection<MassEditMetadataBase.MassEditMetadataMember>>();
    this.propertyByType = new ConcurrentDictionary<Type, IReadOnlyCollection<BulkEditionProperty>>();
    this.configuration = new Lazy<MassEditConfiguration>(
      () => massEditionBuilderContext.GetConfiguration());
    this.propertiesDisplayNameByType =
      new ConcurrentDictionary<string, IReadOnlyCollection<BulkEditionPropertyDisplayName>>();
    this.additionalPropertiesByType = new ConcurrentDictionary<string, IReadOnlyCollection<PropertyMetadata>>();
  }

  /// <summary>
  /// Returns a new list on each call, built from the cached object columns of the CLR type. For
  /// entity types it adds one extra column per attached property type that yields at least one
  /// column, so a non-entity type gets only its own columns.
  /// </summary>
  public IReadOnlyCollection<BulkEditionProperty> GetColumnsMetadata(TypeMetadata targetType)
  {
    List<BulkEditionProperty> columns = new List<BulkEditionProperty>();
    IReadOnlyCollection<BulkEditionProperty> objectProperties = this.ExtractObjectProperties(targetType.ClrType);
    columns.AddRange(objectProperties);
    if (typeof(EntityBase).IsAssignableFrom(targetType.ClrType))
    {
      foreach (Type attachedPropertiesType in this.entityExtensionService.GetAttachedPropertiesTypes(targetType.ClrType))
      {
        if (this.TryCreateAttachedPropertyBulkEditionProperty(attachedPropertiesType,
              out BulkEditionProperty attachedPropertyBulkEditionProperty))
          columns.Add(attachedPropertyBulkEditionProperty);
      }
    }

    return columns;
  }

  /// <summary>
  /// Looks up a custom display name for the reference's PropertyPath, first on the entity type and
  /// then on its base types in GetAllBaseTypes order. Returns null when either argument or the data
  /// contract name is null, or when no type in the chain has an entry.
  /// </summary>
  public LocalizableString? GetDataMemberCustomDisplayName(
    BulkEditionTimeSeriesReferenceMetadata referenceMetadata,
    TypeMetadata entityTypeMetadata)
  {
    if (referenceMetadata == null)
      return null;
    if (entityTypeMetadata?.DataContractFullName == null)
      return null;
    LocalizableString? displayNameForProperty;

    // The display-name cache is filled in one pass for every configured type, and only while it is
    // empty. After that first call, configuration is not read again. The fill runs under a lock, so
    // a concurrent first call waits for the whole cache instead of reading it half filled.
    lock (this.propertiesDisplayNameByType)
    {
      if (!this.propertiesDisplayNameByType.Any())
      {
        // Views are keyed by the lowercased name "timeseries". When several view entries share a
        // TypeName, only the first entry's names are kept.
        Dictionary<string, IDictionary<string, LocalizableString>> displayNamesByTypeName = this
          .configuration.Value.Views[
            "TimeSeries".ToLowerInvariant()].GroupBy(cc => cc.TypeName)
          .ToDictionary(
            group => group.Key,
            group => group.First().DataMemberCustomDisplayName);
        foreach (KeyValuePair<string, IDictionary<string, LocalizableString>> current in displayNamesByTypeName)
        {
          BulkEditionPropertyDisplayName[] propertyDisplayNames =
            current.Value.Select(p => new BulkEditionPropertyDisplayName(p.Key, p.Value)).ToArray();
          this.propertiesDisplayNameByType[current.Key] = propertyDisplayNames;
        }
      }
    }
    if (TryGetDisplayNameForProperty(entityTypeMetadata, out displayNameForProperty))
      return displayNameForProperty;
    foreach (TypeMetadata baseType in entityTypeMetadata.GetAllBaseTypes())
    {
      if (TryGetDisplayNameForProperty(baseType, out displayNameForProperty))
        return displayNameForProperty;
    }
    return null;

    // The first type with a cache entry ends the search even if that entry lacks the property.
    // FirstOrDefault then yields a default struct whose display name is null, and that null is
    // returned with true. PropertyPath is matched case-insensitively.
    bool TryGetDisplayNameForProperty(TypeMetadata typeMetadata, out LocalizableString? displayName)
    {
      displayName = null;
      if (typeMetadata.DataContractFullName == null || !this.propertiesDisplayNameByType.TryGetValue(typeMetadata.DataContractFullName, out IReadOnlyCollection<BulkEditionPropertyDisplayName>? displayNames))
        return false;
      BulkEditionPropertyDisplayName propertyDisplayName = displayNames.FirstOrDefault(i => i.PropertyName.Equals(referenceMetadata.PropertyPath, StringComparison.InvariantCultureIgnoreCase));
      displayName = propertyDisplayName.DataMemberCustomDisplayName;
      return true;
    }
  }

  /// <summary>
  /// Maps each configured property path of the type's time series view entry to the type's
  /// PropertyMetadata of the same name, ignoring case. A path with no matching property gives a
  /// null element, e.g. paths ["code", "Label"] on a type with only a Code property give [Code,
  /// null].
  /// </summary>
  internal IReadOnlyCollection<PropertyMetadata> GetEntityAdditionalProperties(TypeMetadata? typeMetadata)
  {
    if (typeMetadata == null || string.IsNullOrWhiteSpace(typeMetadata.DataContractFullName))
      return Array.Empty<PropertyMetadata>();
    if (additionalPropertiesByType.TryGetValue(typeMetadata.DataContractFullName, out var additionalProperties))
      return additionalProperties;
    // On each cache miss the dictionary is built over all configured types. A type with no view
    // entry is not cached, so it is rebuilt on every call for that type.
    if (!this.configuration.Value.Views["TimeSeries".ToLowerInvariant()]
          .GroupBy(cc => cc.TypeName)
          .ToDictionary(group => group.Key,
            group => group.First().ReferenceEntityAdditionalProperties.Select(propertyPath => typeMetadata.Properties.FirstOrDefault(i => i.Name.Equals(propertyPath, StringComparison.InvariantCultureIgnoreCase))).ToArray())
          .TryGetValue(typeMetadata.DataContractFullName, out PropertyMetadata[] propertyMetadataArray))
      return Array.Empty<PropertyMetadata>();
    this.additionalPropertiesByType[typeMetadata.DataContractFullName] = propertyMetadataArray;
    return propertyMetadataArray;
  }

  /// <summary>
  /// Returns the converter members of the type merged with those of all its base types, or the
  /// cached array for its data contract name.
  /// </summary>
  private IReadOnlyCollection<MassEditMetadataBase.MassEditMetadataMember>? GetColumnConverterMetadata(TypeMetadata typeMetadata)
  {
    ValidationHelper.IsNotNull(typeMetadata, nameof (typeMetadata));
    IReadOnlyCollection<MassEditMetadataBase.MassEditMetadataMember> members;
    if (typeMetadata.DataContractFullName != null && this.metadataMembersByType.TryGetValue(typeMetadata.DataContractFullName, out members))
      return members;
    // The type is pushed first and its ancestors after it, so the root base pops first and the
    // type itself last. A member redeclared lower in the hierarchy therefore overwrites the base's
    // entry with the same MemberName: if Base and Derived both configure Name, Derived's Name
    // wins.
    Stack<TypeMetadata> stack = new Stack<TypeMetadata>();
    stack.Push(typeMetadata);
    for (TypeMetadata baseType = typeMetadata.BaseType; baseType != null; baseType = baseType.BaseType)
      stack.Push(baseType);
    // Converters are indexed by TypeName, which is matched against DataContractFullName; duplicate
    // entries for one type keep only the first.
    Dictionary<string, MassEditColumnConverterMetadata> convertersByTypeName = this.configuration
      .Value.ColumnConverters.GroupBy(cc => cc.TypeName)
      .ToDictionary(group => group.Key,
        group => group.First());
    Dictionary<string, MassEditMetadataBase.MassEditMetadataMember> membersByName = new Dictionary<string, MassEditMetadataBase.MassEditMetadataMember>();
    // A type in the chain with no converter contributes no members but does not stop the walk.
    while (stack.Count > 0)
    {
      TypeMetadata currentType = stack.Pop();
      MassEditColumnConverterMetadata columnConverterMetadata;
      if (currentType.DataContractFullName != null && convertersByTypeName.TryGetValue(currentType.DataContractFullName, out columnConverterMetadata))
      {
        foreach (MassEditMetadataBase.MassEditMetadataMember member in columnConverterMetadata.GetMembers())
          membersByName[member.MemberName] = member;
      }
    }
    // The result is cached by data contract name, so it is computed once per type name; a type
    // without one is not cached. Member order follows dictionary insertion order, not the order of
    // the type hierarchy.
    members = membersByName.Values.ToArray();
    if (typeMetadata.DataContractFullName != null)
      this.metadataMembersByType[typeMetadata.DataContractFullName] = members;
    return members;
  }

  /// <summary>
  /// Turns the converter members of a CLR type into columns. typesBeingExtracted is passed down
  /// through TryCreateObjectBulkEditionProperty and collects every type entered during one
  /// top-level extraction; entries are never removed.
  /// </summary>
  private IReadOnlyCollection<BulkEditionProperty> ExtractObjectProperties(Type mappingType, ISet<Type>? typesBeingExtracted = null)
  {
    IReadOnlyCollection<BulkEditionProperty> cachedProperties;
    if (this.propertyByType.TryGetValue(mappingType, out cachedProperties))
      return cachedProperties;
    // A type already being extracted further up this call (a member of its own type, or a cycle of
    // such types) produces no columns there.
    typesBeingExtracted ??= new HashSet<Type>();
    if (!typesBeingExtracted.Add(mappingType))
      return Array.Empty<BulkEditionProperty>();
    // A type the model has no TypeMetadata for yields no columns, and that empty result is not
    // cached.
    MetadataBase? metadata = this.modelMetadata.GetTypeMetadata(mappingType);
    if (!(metadata is TypeMetadata typeMetadata))
      return Array.Empty<BulkEditionProperty>();
    List<BulkEditionProperty> properties = new List<BulkEditionProperty>();
    foreach (MassEditMetadataBase.MassEditMetadataMember member in this.GetColumnConverterMetadata(typeMetadata))
    {
      PropertyInfo propertyInfo = member.PropertyInfo;
      Type propertyType = propertyInfo.PropertyType;
      // Branch order matters: string implements IEnumerable, so it must be taken here as a simple
      // value before the collection branch. Value types, including nullable ones, are also simple.
      if (propertyType.IsValueType || propertyType == typeof (string))
      {
        if (this.TryCreateSimpleBulkEditionProperty(member, propertyInfo, out BulkEditionProperty bulkEditionProperty))
          properties.Add(bulkEditionProperty);
      }
      else if (propertyInfo.PropertyType.IsAssignableTo(typeof (IEntityBase)))
      {
        // Entity-typed members become reference columns that expose the Id and Name of the
        // EntityReference found through the data member name on mappingType.
        if (this.TryCreateReferenceBulkEditionProperty(member, propertyInfo, mappingType, out BulkEditionProperty bulkEditionProperty))
          properties.Add(bulkEditionProperty);
      }
      else if (propertyInfo.PropertyType.IsAssignableTo(typeof (IEnumerable)))
      {
        // Other enumerables become collection columns when their element type qualifies; anything
        // else falls through to a nested object column.
        if (this.TryCreateArrayBulkEditionProperty(member, propertyInfo, out BulkEditionProperty bulkEditionProperty))
          properties.Add(bulkEditionProperty);
      }
      else if (this.TryCreateObjectBulkEditionProperty(member, propertyInfo, typesBeingExtracted, out BulkEditionProperty bulkEditionProperty))
        properties.Add(bulkEditionProperty);
    }
    // The cache is written only after all members are built. A nested type is therefore looked up
    // again while its parent type is still being extracted, and stops at the types being extracted.
    this.propertyByType[mappingType] = properties;
    return properties;
  }

  /// <summary>
  /// Always succeeds. The getter serializes null when the instance is null, so an absent parent
  /// object shows every simple child as JSON null.
  /// </summary>
  private bool TryCreateSimpleBulkEditionProperty(
    MassEditMetadataBase.MassEditMetadataMember member,
    PropertyInfo propertyInfo,
    out BulkEditionProperty bulkEditionProperty)
  {
    bulkEditionProperty = new BulkEditionProperty(CreateMemberMetadata(member), instance =>
    {
      object value = instance != null ? propertyInfo.GetValue(instance) : null;
      return System.Text.Json.JsonSerializer.SerializeToElement(value, JsonSerializerOptionsDefault);
    }, (instance, json) =>
    {
      if (member.ReadOnly)
        return;

      // A JSON null is written as null directly instead of going through Deserialize.
      if (json.ValueKind == JsonValueKind.Null)
      {
        propertyInfo.SetValue(instance, null);
        return;
      }

      // Deserialize targets the property's declared type, so JSON that doesn't fit that type
      // throws from the serializer.
      object? value = System.Text.Json.JsonSerializer.Deserialize(json, propertyInfo.PropertyType, JsonSerializerOptionsDefault);
      propertyInfo.SetValue(instance, value);
    });
    return true;
  }

  /// <summary>
  /// Fails with a default struct when mappingType has no property for the member's name taken as a
  /// data member name.
  /// </summary>
  private bool TryCreateReferenceBulkEditionProperty(
    MassEditMetadataBase.MassEditMetadataMember member,
    PropertyInfo propertyInfo,
    Type mappingType,
    out BulkEditionProperty bulkEditionProperty)
  {
    // The EntityReference is read through the property found by data member name on the owning
    // type, not through the converter's PropertyInfo.
    PropertyInfo dataMemberProperty = ReflectionHelper.GetPropertyFromDataMemberName(mappingType, propertyInfo.Name);
    if (dataMemberProperty == null)
    {
      bulkEditionProperty = new BulkEditionProperty();
      return false;
    }
    bulkEditionProperty = new BulkEditionProperty(CreateMemberMetadata(member), instance =>
    {
      EntityReference entityReference = instance != null ? dataMemberProperty.GetValue(instance) as EntityReference : null;
      // An unset reference serializes as a value whose Id and Name are both null.
      return JsonSerializer.SerializeToElement<BulkEditionObjectValue>(new BulkEditionEntityReferenceValue(entityReference != null ? entityReference.Id : null, entityReference != null ? entityReference.Name : null), JsonSerializerOptionsDefault);
    }, (instance, json) =>
    {
      if (member.ReadOnly)
        return;
      EntityReference entityReference = dataMemberProperty.GetValue(instance) as EntityReference;
      // A JSON null deserializes to a null model. On an existing reference that clears the Id
      // through the null-conditional read below, and Name is never written by this setter.
      BulkEditionEntityReferenceValue valueModel = System.Text.Json.JsonSerializer.Deserialize<BulkEditionEntityReferenceValue>(json, JsonSerializerOptionsDefault);
      // An unset reference is created when a value is given for it.
      if (entityReference == null)
      {
        if (valueModel?.Value == null)
          return;
        // Created with the property's declared type, which needs a public parameterless
        // constructor and must be an EntityReference for the cast to succeed.
        entityReference = (EntityReference)Activator.CreateInstance(dataMemberProperty.PropertyType);
        dataMemberProperty.SetValue(instance, entityReference);
      }
      entityReference.Id = valueModel?.Value;
    });
    return true;
  }

  /// <summary>
  /// Accepts only types with exactly one generic argument whose element is a value type or string.
  /// List&lt;int&gt; and IEnumerable&lt;string&gt; qualify, while int[] (no generic arguments) and
  /// Dictionary&lt;string,int&gt; (two) do not.
  /// </summary>
  private bool TryCreateArrayBulkEditionProperty(
    MassEditMetadataBase.MassEditMetadataMember member,
    PropertyInfo propertyInfo,
    out BulkEditionProperty bulkEditionProperty)
  {
    if (propertyInfo.PropertyType.GenericTypeArguments.Length != 1)
    {
      bulkEditionProperty = new BulkEditionProperty();
      return false;
    }
    Type genericTypeArgument = propertyInfo.PropertyType.GenericTypeArguments[0];
    if (!genericTypeArgument.IsValueType && !(genericTypeArgument == typeof (string)))
    {
      bulkEditionProperty = new BulkEditionProperty();
      return false;
    }
    // The setter ignores every write, so collection columns can be read but never changed through
    // this column.
    bulkEditionProperty = new BulkEditionProperty(CreateMemberMetadata(member), instance =>
    {
      object value = instance != null ? propertyInfo.GetValue(instance) : null;
      return JsonSerializer.SerializeToElement(value, JsonSerializerOptionsDefault);
    }, (instance, json) => {});
    return true;
  }

  /// <summary>
  /// Recurses into the member's type with the shared typesBeingExtracted set. A type with no
  /// columns, including one stopped as a cycle, gives no column.
  /// </summary>
  private bool TryCreateObjectBulkEditionProperty(
    MassEditMetadataBase.MassEditMetadataMember member,
    PropertyInfo propertyInfo,
    ISet<Type> typesBeingExtracted,
    out BulkEditionProperty bulkEditionProperty)
  {
    List<BulkEditionProperty> properties = this.ExtractObjectProperties(propertyInfo.PropertyType, typesBeingExtracted).ToList();
    if (!properties.Any())
    {
      bulkEditionProperty = new BulkEditionProperty();
      return false;
    }

    Type propertyType = propertyInfo.PropertyType;
    // The column metadata carries the nested type's data contract name and the child column
    // metadata, so the nested structure is visible to the caller.
    bulkEditionProperty = new BulkEditionProperty(CreateMemberMetadata(member, MetadataHelper.GetDataContractFullName(propertyType), properties.ConvertAll(p => p.Metadata)), instance =>
    {
      // A null nested object still yields a full dictionary, with each child getter reading from
      // null.
      object nestedObject = instance != null ? propertyInfo.GetValue(instance) : null;
      return BulkEditionEntityMetadataService.CreateObjectValueJson(properties, nestedObject);
    }, (instance, json) =>
    {
      // A JSON null, like an absent key, leaves the nested object as it is.
      if (member.ReadOnly || json.ValueKind == JsonValueKind.Null)
        return;
      object target = propertyInfo.GetValue(instance);
      if (target == null)
      {
        // A missing object is created only when the JSON has real content, so a payload of nulls,
        // or of "$type" alone, does not leave an empty instance behind.
        if (BulkEditionEntityMetadataService.IsJsonElementEmptyObject(json))
          return;

        // Needs a public parameterless constructor on the declared property type.
        target = Activator.CreateInstance(propertyType);
        propertyInfo.SetValue(instance, target);
      }
      // Child keys are matched case-sensitively on MemberName. Unmentioned children keep their
      // values, and each child applies its own read-only and null rules.
      foreach (BulkEditionProperty bulkEditionProperty in properties)
      {
        if (json.TryGetProperty(bulkEditionProperty.Metadata.MemberName, out JsonElement property))
          bulkEditionProperty.ValueSetter(target, property);
      }
    });
    return true;
  }

  /// <summary>
  /// Builds one column from an attached property type's own extracted columns, using a fresh
  /// recursion set rather than the entity's.
  /// </summary>
  private bool TryCreateAttachedPropertyBulkEditionProperty(
    Type attachedPropertyType,
    out BulkEditionProperty bulkEditionProperty)
  {
    IReadOnlyCollection<BulkEditionProperty> properties = this.ExtractObjectProperties(attachedPropertyType);
    if (!properties.Any())
    {
      bulkEditionProperty = new BulkEditionProperty();
      return false;
    }
    // The column name is "ap:" plus the short CLR type name. Required and read-only are false, and
    // there is no display name.
    BulkEditionColumnMetadata columnMetadata = new BulkEditionColumnMetadata("ap:" + attachedPropertyType.Name, false, false,
      null, MetadataHelper.GetDataContractFullName(attachedPropertyType),
      properties.Select(p => p.Metadata).ToList());
    bulkEditionProperty = new BulkEditionProperty(columnMetadata, instance =>
    {
      // When the instance is not an EntityBase or has no such attached property, the children are
      // read from null, giving a dictionary of child values read from null.
      return instance is EntityBase entityBase && entityBase.TryGetAttachedProperty(attachedPropertyType, out AttachedProperty? attachedProperty) ? BulkEditionEntityMetadataService.CreateObjectValueJson(properties, attachedProperty) : BulkEditionEntityMetadataService.CreateObjectValueJson(properties, null);
    }, (instance, json) =>
    {
      // The setter writes only into an attached property that already exists on the entity. It
      // never creates one, so values for an absent attached property are discarded, and a JSON null
      // changes nothing.
      if (json.ValueKind == JsonValueKind.Null || !(instance is EntityBase entityBase) || !entityBase.TryGetAttachedProperty(attachedPropertyType, out AttachedProperty? attachedProperty))
        return;
      foreach (BulkEditionProperty bulkEditionProperty in properties)
      {
        if (json.TryGetProperty(bulkEditionProperty.Metadata.MemberName, out JsonElement property))
          bulkEditionProperty.ValueSetter(attachedProperty, property);
      }
    });
    return true;
  }

  /// <summary>
  /// Wraps child values in a BulkEditionDictionaryValue keyed by MemberName and serializes it
  /// through the BulkEditionObjectValue type. Dictionary.Add would throw on a repeated name; names
  /// stay unique because GetColumnConverterMetadata keys members by MemberName.
  /// </summary>
  private static JsonElement CreateObjectValueJson(
    IReadOnlyCollection<BulkEditionProperty> properties,
    object? instance)
  {
    Dictionary<string, JsonElement> dictionary = new Dictionary<string, JsonElement>();
    foreach (BulkEditionProperty bulkEditionProperty in properties)
      dictionary.Add(bulkEditionProperty.Metadata.MemberName, bulkEditionProperty.ValueGetter(instance));
    return System.Text.Json.JsonSerializer.SerializeToElement((BulkEditionObjectValue)new BulkEditionDictionaryValue(dictionary), JsonSerializerOptionsDefault);
  }

  /// <summary>
  /// Copies name, required, read-only and display name from the converter member; objectType and
  /// members are set only for nested object columns.
  /// </summary>
  private static BulkEditionColumnMetadata CreateMemberMetadata(
    MassEditMetadataBase.MassEditMetadataMember member,
    string? objectType = null,
    IReadOnlyCollection<BulkEditionColumnMetadata>? members = null)
  {
    return new BulkEditionColumnMetadata(member.MemberName, member.Required, member.ReadOnly, member.DisplayName, objectType, members);
  }

  /// <summary>
  /// Treats an object as empty when every property is "$type", null, undefined or itself an empty
  /// object, checked recursively. {"$type":"X","a":null,"b":{"c":null}} is empty, while {"a":0},
  /// {"a":""} and {"a":[]} are not. EnumerateObject throws if json is not an object.
  /// </summary>
  private static bool IsJsonElementEmptyObject(JsonElement json)
  {
    foreach (JsonProperty jsonProperty in json.EnumerateObject())
    {
      if (!(jsonProperty.Name == "$type"))
      {
        JsonValueKind valueKind = jsonProperty.Value.ValueKind;
        if (valueKind != JsonValueKind.Null)
        {
          if (valueKind != JsonValueKind.Undefined)
          {
            if (jsonProperty.Value.ValueKind == JsonValueKind.Object && BulkEditionEntityMetadataService.IsJsonElementEmptyObject(jsonProperty.Value))
              continue;

            return false;
          }
        }
      }
    }
    return true;
  }

  /// <summary>
  /// One column: its metadata, a getter from an owning object to JSON and a setter from JSON onto
  /// that object. The default value, with all three fields null, is what the Try methods output on
  /// failure.
  /// </summary>
  public readonly struct BulkEditionProperty : IEquatable<BulkEditionProperty>
  {
    private readonly BulkEditionColumnMetadata metadata;
    private readonly Func<object, JsonElement> valueGetter;
    private readonly Action<object, JsonElement> valueSetter;

    public BulkEditionProperty(
      BulkEditionColumnMetadata Metadata,
      Func<object, JsonElement> ValueGetter,
      Action<object, JsonElement> ValueSetter)
    {
      this.metadata = Metadata;
      this.valueGetter = ValueGetter;
      this.valueSetter = ValueSetter;
    }

    public BulkEditionColumnMetadata Metadata
    {
      get => this.metadata;
      init => this.metadata = value;
    }

    public Func<object, JsonElement> ValueGetter
    {
      get => this.valueGetter;
      init => this.valueGetter = value;
    }

    public Action<object, JsonElement> ValueSetter
    {
      get => this.valueSetter;
      init => this.valueSetter = value;
    }

    /// <summary>
    /// Produces text such as "BulkEditionProperty { Metadata = ..., ValueGetter = ..., ValueSetter
    /// = ... }". PrintMembers always returns true, so a space always precedes the closing brace.
    /// </summary>
    public override string ToString()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("BulkEditionProperty");
      stringBuilder.Append(" { ");
      if (this.PrintMembers(stringBuilder))
        stringBuilder.Append(' ');
      stringBuilder.Append('}');
      return stringBuilder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
      builder.Append("Metadata = ");
      builder.Append((object)this.Metadata);
      builder.Append(", ValueGetter = ");
      builder.Append((object)this.ValueGetter);
      builder.Append(", ValueSetter = ");
      builder.Append((object)this.ValueSetter);
      return true;
    }

    public static bool operator !=(BulkEditionProperty left, BulkEditionProperty right)
    {
      return !(left == right);
    }

    public static bool operator ==(BulkEditionProperty left, BulkEditionProperty right)
    {
      return left.Equals(right);
    }

    /// <summary>
    /// Combines the three field hashes in the same order that Equals compares them, so equal values
    /// give equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
      return (EqualityComparer<BulkEditionColumnMetadata>.Default.GetHashCode(this.metadata) * -1521134295 + EqualityComparer<Func<object, JsonElement>>.Default.GetHashCode(this.valueGetter)) * -1521134295 + EqualityComparer<Action<object, JsonElement>>.Default.GetHashCode(this.valueSetter);
    }

    public override bool Equals(object? obj)
    {
      return obj is BulkEditionProperty other && this.Equals(other);
    }

    /// <summary>
    /// Delegates compare by target and method. Separate Try calls create new closures, so two
    /// columns built by separate calls are not equal even for the same member.
    /// </summary>
    public bool Equals(BulkEditionProperty other)
    {
      return EqualityComparer<BulkEditionColumnMetadata>.Default.Equals(this.metadata, other.metadata) && EqualityComparer<Func<object, JsonElement>>.Default.Equals(this.valueGetter, other.valueGetter) && EqualityComparer<Action<object, JsonElement>>.Default.Equals(this.valueSetter, other.valueSetter);
    }
    
    /// <summary>
    /// Deconstructs the specified value.
    /// </summary>
    /// <param name="Metadata">The metadata.</param>
    /// <param name="ValueGetter">The value getter.</param>
    /// <param name="ValueSetter">The value setter.</param>
    public void Deconstruct(out BulkEditionColumnMetadata Metadata, out Func<object, JsonElement> ValueGetter, out Action<object, JsonElement> ValueSetter)
    {
      Metadata = this.Metadata;
      ValueGetter = this.ValueGetter;
      ValueSetter = this.ValueSetter;
    }
  }

  /// <summary>
  /// Pairs a configured property name with its custom display name; cached per type name and
  /// searched by GetDataMemberCustomDisplayName.
  /// </summary>
  internal readonly struct BulkEditionPropertyDisplayName : IEquatable<BulkEditionPropertyDisplayName>
  {
    private readonly string propertyName;
    private readonly LocalizableString dataMemberCustomDisplayName;

    public BulkEditionPropertyDisplayName(
      string PropertyName,
      LocalizableString DataMemberCustomDisplayName)
    {
      this.propertyName = PropertyName;
      this.dataMemberCustomDisplayName = DataMemberCustomDisplayName;
    }

    public string PropertyName
    {
      get => this.propertyName;
      init => this.propertyName = value;
    }

    public LocalizableString DataMemberCustomDisplayName
    {
      get => this.dataMemberCustomDisplayName;
      init => this.dataMemberCustomDisplayName = value;
    }

    /// <summary>
    /// Produces text such as "BulkEditionPropertyDisplayName { PropertyName = ...,
    /// DataMemberCustomDisplayName = ... }", with a space before the closing brace.
    /// </summary>
    public override string ToString()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("BulkEditionPropertyDisplayName");
      stringBuilder.Append(" { ");
      if (this.PrintMembers(stringBuilder))
        stringBuilder.Append(' ');
      stringBuilder.Append('}');
      return stringBuilder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
      builder.Append("PropertyName = ");
      builder.Append((object)this.PropertyName);
      builder.Append(", DataMemberCustomDisplayName = ");
      builder.Append((object)this.DataMemberCustomDisplayName);
      return true;
    }

    public static bool operator !=(BulkEditionPropertyDisplayName left, BulkEditionPropertyDisplayName right)
    {
      return !(left == right);
    }

    public static bool operator ==(BulkEditionPropertyDisplayName left, BulkEditionPropertyDisplayName right)
    {
      return left.Equals(right);
    }

    public override int GetHashCode()
    {
      return EqualityComparer<string>.Default.GetHashCode(this.propertyName) * -1521134295 + EqualityComparer<LocalizableString>.Default.GetHashCode(this.dataMemberCustomDisplayName);
    }

    public override bool Equals(object? obj)
    {
      return obj is BulkEditionPropertyDisplayName other && this.Equals(other);
    }

    /// <summary>
    /// Compares the property name ordinally and the display name with LocalizableString's default
    /// equality.
    /// </summary>
    public bool Equals(BulkEditionPropertyDisplayName other)
    {
      return EqualityComparer<string>.Default.Equals(this.propertyName, other.propertyName) && EqualityComparer<LocalizableString>.Default.Equals(this.dataMemberCustomDisplayName, other.dataMemberCustomDisplayName);
    }
    
    /// <summary>
    /// Deconstructs the specified value.
    /// </summary>
    /// <param name="PropertyName">The property name.</param>
    /// <param name="DataMemberCustomDisplayName">The data member custom display name.</param>
    public void Deconstruct(out string PropertyName, out LocalizableString DataMemberCustomDisplayName)
    {
      PropertyName = this.PropertyName;
      DataMemberCustomDisplayName = this.DataMemberCustomDisplayName;
    }
  }
}
