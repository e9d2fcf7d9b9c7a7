// Stand-in for the platform: how a form treats the data members it does not list.
namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Says whether the data members a form does not list are shown after the listed ones.
/// </summary>
public enum AllFieldsBehavior
{
    /// <summary>Unlisted data members are shown after the listed fields.</summary>
    Include,

    /// <summary>Only the listed fields are shown.</summary>
    Exclude,
}
