/*
 * Flattens a ConfigurationVersion into a settable DTO: identity, date range, name, description,
 * predecessor, link to simulations and last validation time. A derived flag tells whether the
 * version can be started.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;

namespace Lordetro.Em2s.Configuration.Services
{
    public class ConfigurationVersionDto
    {
        /// <summary>
        /// Leaves every property at its default, for callers that fill properties afterwards.
        /// </summary>
        public ConfigurationVersionDto()
        {
        }

        public ConfigurationVersionDto(ConfigurationVersion configurationVersion)
        {
            // The argument is checked before any of its properties are read.
            ValidationHelper.IsNotNull(configurationVersion, "configurationVersion");
            this.Id = configurationVersion.Id;
            this.StartDate = configurationVersion.StartDate;
            this.EndDate = configurationVersion.EndDate;
            this.Name = configurationVersion.Name;
            this.Description = configurationVersion.Description;
            this.PreviousId = configurationVersion.PreviousId;
            this.IsLinkedToSimulations = configurationVersion.IsLinkedToSimulations;
            this.LastValidationTime = configurationVersion.LastValidationTime;
        }

        public string Description { get; set; }

        public DateTime? EndDate { get; set; }

        public int Id { get; set; }

        public bool IsLinkedToSimulations { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Null when the version has no predecessor.
        /// </summary>
        public int? PreviousId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? LastValidationTime { get; set; }

        /// <summary>
        /// Computed on each read. It is true once a validation time is recorded; for example, a
        /// version whose LastValidationTime is null reports false.
        /// </summary>
        public bool CanBeStarted => this.LastValidationTime != null;
    }
}
