using System;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s.Application.AssetConnector;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// Only members marked DataMember are serialized. DefaultParent and RequiresInput are not, so
    /// the default parent persists only through the private reference.
    /// </summary>
    [DataContract(
        Name = "AssetConnector",
        Namespace = "http://schemas.vendor.example/configuration/1.0.0")]
    [LocalizableDisplayName(typeof(ConfigurationServicesResources), nameof(ConfigurationServicesResources.AssetConnector))]
    public class AssetConnector : EntityBase, IAssetSynchronizationEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssetConnector"/> class.
        /// </summary>
        public AssetConnector()
        {
            // Created up front so the DefaultParent getter and setter have a reference to work on
            // for a new instance.
            this.DefaultParentReference = new EntityReference<EntityBase>();
        }

        /// <summary>
        /// Gets or sets a value indicating whether external inputs are required for the synchronization process.
        /// </summary>
        /// <value>
        /// <c>true</c> if external inputs are required; otherwise, <c>false</c>.
        /// </value>
        public bool RequiresInput
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the data provider used to synchronize the asset.
        /// </summary>
        /// <value>
        /// The data provider used to synchronize the asset.
        /// </value>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(ConfigurationServicesResources), nameof(ConfigurationServicesResources.DataProvider))]
        [Required]
        public AssetConnectorProviderBase DataProvider
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the default parent entity.
        /// </summary>
        /// <value>
        /// The default parent entity.
        /// </value>
        public EntityBase DefaultParent
        {
            // Delegates to the reference. Writing replaces the reference's instance, not the
            // reference itself.
            get => this.DefaultParentReference.Instance;
            set => this.DefaultParentReference.Instance = value;
        }

        /// <summary>
        /// Private but still serialized, because DataContract serialization honours DataMember on
        /// private members.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(ConfigurationServicesResources), nameof(ConfigurationServicesResources.DefaultParent))]
        private EntityReference<EntityBase> DefaultParentReference
        {
            get;
            set;
        }

        /// <summary>
        /// Synchronizes the asset asynchronously.
        /// </summary>
        /// <param name="context">The asset connector context.</param>
        /// <returns>A task representing the asynchronous synchronization operation. The task result contains the <c>AssetProviderSynchronizationResult</c>.</returns>
        /// <exception cref="InvalidOperationException">Thrown when the synchronization result is null.</exception>
        public async Task<Services.AssetProviderSynchronizationResult> SynchronizeAsync(AssetConnectorContext context)
        {
            // Extract the service provider to the AssetConnectorProviderContext
            var assetConnectorProviderContext =
                new AssetConnectorProviderContext
                {
                    ServiceProvider =
                        this.ServiceProvider?.TryGetService(typeof(System.IServiceProvider)) as System.IServiceProvider,
                    AssetConnectorFileContent = context.AssetConnectorFileContent
                };

            // Call the DataProvider SynchronizeAsync method that returns a third party synchronization result
            var result = await DataProvider.SynchronizeAsync(assetConnectorProviderContext);

            // Verify that the synchronization result isn't null
            if (result == null)
            {
                // A null provider result is an error. The message names the provider's runtime
                // type.
                throw new InvalidOperationException(LocalizableString.FromFormatCurrentUICulture(
                    LocalizableString.FromResource(() => ConfigurationServicesResources.AssetSynchronizationEntityNotFound),
                    this.DataProvider.GetType().Name).ToString());
            }

            // If the DefaultParent is null, return the synchronization result at once
            if (this.DefaultParentReference?.Id == null)
            {
                // Reached when there is no reference or the reference has no Id. Only the Id
                // decides this, not the instance, and added entities keep a null ParentId.
                return result;
            }
            
            // For every added entity without a predefined parent, set it to the configured one
            foreach (var addedEntity in result.AddedEntities)
            {
                // Only added entities without a parent are changed, and other parts of the result
                // are left as they are. For example, with three added entities where one already
                // has a parent, the other two get the default parent's Id.
                if (!addedEntity.ParentId.HasValue)
                {
                    addedEntity.ParentId = this.DefaultParentReference.Id;
                }
            }

            // Return the synchronization result
            return result;
        }
    }
}
