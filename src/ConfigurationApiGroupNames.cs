/*
 * Two constant API group names, a default one and a public one, both for version 1.
 */
namespace Lordetro.Em2s.Configuration.Services
{
  public static class ConfigurationApiGroupNames
  {
    public const string DefaultV1 = "em2s.configuration.v1";
    public const string PublicApiV1 = "public.configuration.v1";
  }
}
