// Stand-in for the platform: registers one CLR type into the model metadata.
namespace FendaVia.Em2s.Metadata;

/// <summary>
/// A type that belongs to the model; every registration found in DI is read by the model metadata.
/// </summary>
/// <param name="Type">The registered CLR type.</param>
public sealed record ModelTypeRegistration(Type Type);
