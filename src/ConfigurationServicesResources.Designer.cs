namespace Lordetro.Em2s.Configuration.Services {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ConfigurationServicesResources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConfigurationServicesResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lordetro.Em2s.Configuration.Services.ConfigurationServicesResources", typeof(ConfigurationServicesResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AssetConnector {
            get {
                return ResourceManager.GetString("AssetConnector", resourceCulture);
            }
        }
        
        internal static string AssetProviderUnexpectedlyReturnedNullResult {
            get {
                return ResourceManager.GetString("AssetProviderUnexpectedlyReturnedNullResult", resourceCulture);
            }
        }
        
        internal static string AssetSynchronizationEntityNotFound {
            get {
                return ResourceManager.GetString("AssetSynchronizationEntityNotFound", resourceCulture);
            }
        }
        
        internal static string CannotBeNullOrWhiteSpace {
            get {
                return ResourceManager.GetString("CannotBeNullOrWhiteSpace", resourceCulture);
            }
        }
        
        internal static string ConnectionPointsLayerId {
            get {
                return ResourceManager.GetString("ConnectionPointsLayerId", resourceCulture);
            }
        }
        
        internal static string DataProvider {
            get {
                return ResourceManager.GetString("DataProvider", resourceCulture);
            }
        }
        
        internal static string DefaultParent {
            get {
                return ResourceManager.GetString("DefaultParent", resourceCulture);
            }
        }
        
        internal static string DuplicatedEntityName {
            get {
                return ResourceManager.GetString("DuplicatedEntityName", resourceCulture);
            }
        }
        
        internal static string EntityBeingDeleted {
            get {
                return ResourceManager.GetString("EntityBeingDeleted", resourceCulture);
            }
        }
        
        internal static string ProviderReturnsNull {
            get {
                return ResourceManager.GetString("ProviderReturnsNull", resourceCulture);
            }
        }
        
        internal static string SynchronizationTransactionNotFound {
            get {
                return ResourceManager.GetString("SynchronizationTransactionNotFound", resourceCulture);
            }
        }
        
        internal static string ValueChange {
            get {
                return ResourceManager.GetString("ValueChange", resourceCulture);
            }
        }
        
        internal static string VirtualGeometriesLayerId {
            get {
                return ResourceManager.GetString("VirtualGeometriesLayerId", resourceCulture);
            }
        }
    }
}
