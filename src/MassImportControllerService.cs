/*
 * Turns JSON request bodies into mass import calls and serializes the outcome back to JSON. Both
 * methods deserialize a MassImportRequest and check that the parts they need are not null. Each
 * builds a fresh MassImport with a CSV reader. The first returns the column-to-field mapping for a
 * model entity. The second applies a client-edited mapping, optionally saves the entities, and
 * returns them with their errors.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    using FendaVia.Em2s;
    using FendaVia.Em2s.Configuration;
    using FendaVia.Em2s.Metadata;
    using Lordetro.Em2s.Configuration.Common;

    public class MassImportControllerService : IMassImportControllerService
    {
        private readonly IConfigurationApplication application;
        private readonly IModelMetadata modelMetadata;
        private readonly Em2sEntitiesJsonSerializer serializer;
        private readonly IEntityRepository entityRepository;

        public MassImportControllerService(IConfigurationApplication application, IModelMetadata modelMetadata, Em2sEntitiesJsonSerializer serializer, IEntityRepository entityRepository)
        {
            this.application = application;
            this.modelMetadata = modelMetadata;
            this.serializer = serializer;
            this.entityRepository = entityRepository;
        }

        public string GetImportConfiguration(string jsonBody)
        {
            ValidationHelper.IsNotNull(jsonBody);

            var request = this.serializer.ReadJson<MassImportRequest>(jsonBody);
            ValidationHelper.IsNotNull(request);
            ValidationHelper.IsNotNull(request.Entity);
            ValidationHelper.IsNotNull(request.StringContent);

            // A new importer per request keeps its error list from being shared between requests.
            var importer = new MassImport(this.application, this.modelMetadata, new MassImportCsvFileReader());
            // StringContent is only checked for null; whitespace-only content passes that check,
            // and GetContent then turns it into null bytes for the reader.
            return this.serializer.WriteJson(importer.GetMappingConfiguration(new MassImportFileContent(request.GetContent()), request.Entity));
        }

        public string ImportEntities(bool persists, string jsonBody)
        {
            ValidationHelper.IsNotNull(jsonBody);

            var request = this.serializer.ReadJson<MassImportRequest>(jsonBody);
            ValidationHelper.IsNotNull(request);
            ValidationHelper.IsNotNull(request.Entity);
            ValidationHelper.IsNotNull(request.StringContent);
            // The mapping is required only here, since importing needs the edited configuration
            // that GetImportConfiguration produced.
            ValidationHelper.IsNotNull(request.Mapping);

            var importer = new MassImport(this.application, this.modelMetadata, new MassImportCsvFileReader());
            var result = importer.ImportFile(new MassImportFileContent(request.GetContent()), request.Entity, request.Mapping);

            if (persists)
            {
                // All built entities are saved, including those whose validation added messages to
                // result.Errors.
                this.entityRepository.SaveEntities(result.AddedEntities, true);
            }

            // The result is serialized whether or not anything was persisted.
            return this.serializer.WriteJson(result);
        }
    }
}
