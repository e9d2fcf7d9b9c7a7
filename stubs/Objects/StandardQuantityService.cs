// Stand-in for the platform: the standard quantities, held in the current configuration version.
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s.Configuration.TimeSeries;

/// <summary>
/// <see cref="IStandardQuantityService"/> over the standard quantities that the model's <see cref="StandardQuantityAttribute"/>s
/// name. A standard quantity is the <see cref="Quantity"/> of that name in the current configuration version, added
/// there the first time it is asked for, so the references to it resolve.
/// </summary>
public sealed class StandardQuantityService : IStandardQuantityService
{
    private static readonly IReadOnlyDictionary<string, string> UnitsByQuantity = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        ["Flow"] = "m3/h",
    };

    private readonly IConfigurationRepositoriesFactory repositoriesFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="StandardQuantityService"/> class.
    /// </summary>
    public StandardQuantityService(IConfigurationRepositoriesFactory repositoriesFactory)
    {
        this.repositoriesFactory = repositoriesFactory ?? throw new ArgumentNullException(nameof(repositoriesFactory));
    }

    /// <inheritdoc />
    public Quantity GetStandardQuantity(string name)
    {
        if (string.IsNullOrWhiteSpace(name) || !UnitsByQuantity.TryGetValue(name, out var unit))
        {
            throw new ArgumentException($"'{name}' is not a standard quantity. Known ones: {string.Join(", ", UnitsByQuantity.Keys)}.", nameof(name));
        }

        var canonicalName = UnitsByQuantity.Keys.First(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
        using var repository = this.repositoriesFactory.CreateConfigurationRepositoryFromCurrentVersion();
        var quantity = repository.Get(new ObjectCriteria { Types = { typeof(Quantity) } }).OfType<Quantity>().FirstOrDefault(q => q.Name == canonicalName);
        if (quantity is null)
        {
            quantity = new Quantity { Name = canonicalName, Unit = unit };
            repository.Add(quantity);
            repository.SaveChanges();
        }

        return quantity;
    }
}
