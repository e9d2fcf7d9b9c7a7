namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Recherche d'entités par identifiant, nom, description ou mnémonique.
/// </summary>
public class FindEntityQuery
{
    /// <summary>
    /// Mots recherchés, séparés par le séparateur de liste invariant (","); un identifiant cherche aussi l'entité de cet identifiant.
    /// </summary>
    public string Keywords { get; set; }

    /// <summary>
    /// Attributs recherchés ("Name", "Description", "Mnemonic"); vide ou null pour le nom seul.
    /// </summary>
    public string[]? Attributes { get; set; }

    /// <summary>
    /// Version de configuration lue; null pour la version courante.
    /// </summary>
    public int? VersionId { get; set; }

    /// <summary>
    /// Noms complets (contrat de données) des types d'entités recherchés; vide ou null pour tous les types.
    /// </summary>
    public string[]? Types { get; set; }
}
