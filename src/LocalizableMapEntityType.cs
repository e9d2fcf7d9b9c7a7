namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Category string is the type's own name.
/// </summary>
public class LocalizableMapEntityType : MapEntityTypeBase
{
    public override string MapEntityCategory => nameof(LocalizableMapEntityType);
}
