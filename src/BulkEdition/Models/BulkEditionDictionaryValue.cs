/*
 * Wraps a map of property names to JSON elements so it can be handled both as a
 * BulkEditionObjectValue and as an ordinary dictionary. Each dictionary member forwards straight
 * to Properties, so reads and writes through the record act on the very instance given to the
 * constructor, and IsReadOnly reflects that instance. The parameterless constructor supplies a new
 * empty Dictionary, so callers can fill it with Add or the indexer.
 */
using System.Text.Json;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

/// <summary>
/// Dictionaries types.
/// </summary>
/// <param name="Properties">Dictionary.</param>
public record BulkEditionDictionaryValue(IDictionary<string, JsonElement> Properties) :
    BulkEditionObjectValue,
    IDictionary<string, JsonElement>
{
    /// <inheritdoc />
    public BulkEditionDictionaryValue() : this(new Dictionary<string, JsonElement>()) { }

    #region IDictionary<string, JsonElement> implementation

    /// <inheritdoc/>
    public bool IsReadOnly => Properties.IsReadOnly;

    /// <inheritdoc/>
    public int Count => Properties.Count;

    /// <inheritdoc/>
    public ICollection<string> Keys => Properties.Keys;

    /// <inheritdoc/>
    public ICollection<JsonElement> Values => Properties.Values;

    /// <inheritdoc/>
    public JsonElement this[string key]
    {
        // With the default Dictionary a missing key throws KeyNotFoundException here; TryGetValue
        // avoids that.
        get => Properties[key];
        // Setting overwrites an existing key or adds a new one, whereas Add(key, value) on the
        // default Dictionary throws for a duplicate key.
        set => Properties[key] = value;
    }

    /// <inheritdoc/>
    public IEnumerator<KeyValuePair<string, JsonElement>> GetEnumerator() => Properties.GetEnumerator();

    /// <inheritdoc/>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Properties.GetEnumerator();

    /// <inheritdoc/>
    public void Add(KeyValuePair<string, JsonElement> item) => Properties.Add(item);

    /// <inheritdoc/>
    public void Clear() => Properties.Clear();

    /// <inheritdoc/>
    public bool Contains(KeyValuePair<string, JsonElement> item) => Properties.Contains(item);

    /// <inheritdoc/>
    public void CopyTo(KeyValuePair<string, JsonElement>[] array, int arrayIndex) =>
        Properties.CopyTo(array, arrayIndex);

    /// <inheritdoc/>
    public bool Remove(KeyValuePair<string, JsonElement> item) => Properties.Remove(item);

    /// <inheritdoc/>
    public void Add(string key, JsonElement value) => Properties.Add(key, value);

    /// <inheritdoc/>
    public bool ContainsKey(string key) => Properties.ContainsKey(key);

    /// <inheritdoc/>
    public bool Remove(string key) => Properties.Remove(key);

    /// <inheritdoc/>
    public bool TryGetValue(string key, out JsonElement value) => Properties.TryGetValue(key, out value);

    #endregion
}
