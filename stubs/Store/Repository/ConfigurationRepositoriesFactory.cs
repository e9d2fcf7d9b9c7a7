// Stand-in for the platform: opens units of work on versions of the in-memory configuration store.
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Configuration.Common;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Scoped <see cref="IConfigurationRepositoriesFactory"/>: the repositories it opens record changes under the scope's user and context.
/// </summary>
internal sealed class ConfigurationRepositoriesFactory : IConfigurationRepositoriesFactory
{
    private readonly ConfigurationStore store;
    private readonly IConfigurationUserIdentityProvider identityProvider;
    private readonly IConfigurationUserScope userScope;
    private readonly MultiUserConfigurationOptions multiUserOptions;
    private readonly IModelMetadata modelMetadata;
    private readonly IRootServiceProvider rootServiceProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationRepositoriesFactory"/> class.
    /// </summary>
    public ConfigurationRepositoriesFactory(
        ConfigurationStore store,
        IConfigurationUserIdentityProvider identityProvider,
        IConfigurationUserScope userScope,
        MultiUserConfigurationOptions multiUserOptions,
        IModelMetadata modelMetadata,
        IRootServiceProvider rootServiceProvider)
    {
        this.store = store;
        this.identityProvider = identityProvider;
        this.userScope = userScope;
        this.multiUserOptions = multiUserOptions;
        this.modelMetadata = modelMetadata;
        this.rootServiceProvider = rootServiceProvider;
    }

    /// <inheritdoc />
    public IConfigurationRepository CreateConfigurationRepository(ConfigurationVersion? version)
    {
        var stored = this.store.Read(versions => version is null ? ConfigurationStore.Last(versions) : ConfigurationStore.Find(versions, version.Id));
        if (version is not null && stored is null)
        {
            throw new InvalidOperationException($"Configuration version '{version.Id}' does not exist.");
        }

        return this.Open(stored);
    }

    /// <inheritdoc />
    public IConfigurationRepository CreateConfigurationRepositoryFromCurrentVersion()
    {
        // The current version, when there is one, is the last version: either way the last one is opened.
        return this.CreateConfigurationRepository(null);
    }

    private ConfigurationRepository Open(StoredVersion? stored)
    {
        return new ConfigurationRepository(this.store, stored, this.identityProvider, this.userScope, this.multiUserOptions, this.modelMetadata, this.rootServiceProvider);
    }
}
