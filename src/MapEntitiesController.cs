/*
 * Exposes the map-entity configuration endpoints under one route, behind a license-check filter
 * and per-action profile grants, and passes each request to the injected map-entities service.
 * Reading types needs only read-only configurator access, while every endpoint that creates or
 * changes entities needs edition access. The inject endpoint chains two service calls, creating a
 * localizable entity and then splitting an existing edge at its location, and returns all three
 * affected objects together.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using NSwag.Annotations;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.BuildingBlocks;

namespace Lordetro.Em2s.Configuration.Services
{
    [ApiController]
    [Route("api/em2s.configuration/map-entities")]
    [ServiceFilter(typeof(LicenseCheckerFilter))]
    [ApiExplorerSettings(GroupName = ConfigurationApiGroupNames.DefaultV1)]
    public class MapEntitiesController : ControllerBase
    {
        /// <summary>
        /// Holds all entity logic; the controller only shapes requests and responses around it.
        /// </summary>
        private readonly IMapEntitiesControllerService mapEntitiesControllerService;

        public MapEntitiesController(IMapEntitiesControllerService mapEntitiesControllerService)
        {
            this.mapEntitiesControllerService = mapEntitiesControllerService;
        }

        [HttpGet("types")]
        [Grant(EmProfileGrant.AccessConfiguratorInReadOnlyMode)]
        public MapEntitiesTypesResponse GetAvailableEntityTypes()
        {
            // ToList materializes the lazy sequences so they can be assigned to the response's
            // IReadOnlyCollection properties, which List implements.
            var localizableTypes = mapEntitiesControllerService.GetAvailableLocalizableMapEntityTypes().ToList();
            var edgeTypes = mapEntitiesControllerService.GetAvailableEdgeMapEntityTypes().ToList();

            return new MapEntitiesTypesResponse()
            {
                LocalizableMapEntityTypes = localizableTypes,
                EdgeMapEntityTypes = edgeTypes
            };
        }

        [HttpPost("localizable-entity")]
        [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
        public LocalizableMapEntity CreateLocalizableMapEntity([FromBody, Required] CreateLocalizableMapEntityObjectInfo localizableEntityObjectInfo)
        {
            // The returned DTO carries the new entity's id and its stored location.
            return mapEntitiesControllerService.CreateLocalizableMapEntity(localizableEntityObjectInfo);
        }

        [HttpPost("edge")]
        [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
        public IEnumerable<MapViewObject> CreateEdgeMapEntity([FromBody, Required] CreateEdgeMapEntityObjectInfo edgeEntityObjectInfo)
        {
            // The result holds the edge DTO first and may also hold a ConnectionPoint when the
            // request gives no next ids.
            return mapEntitiesControllerService.CreateEdgeMapEntity(edgeEntityObjectInfo);
        }

        [HttpPut("localizable-entity/{id}")]
        [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
        public LocalizableMapEntity UpdateLocalizableMapEntity([FromRoute] Guid id, [FromBody, Required] UpdateLocalizableMapEntityObjectInfo localizableEntityObjectInfo)
        {
            return mapEntitiesControllerService.UpdateLocalizableMapEntity(id, localizableEntityObjectInfo);
        }

        [HttpPut("edge/{id}")]
        [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
        public void UpdateEdgeMapEntity([FromRoute] Guid id, [FromBody, Required] UpdateEdgeMapEntityObjectInfo edgeEntityObjectInfo)
        {
            // Replaces the edge geometry only; its links to other entities are left as they are.
            mapEntitiesControllerService.UpdateEdgeMapEntity(id, edgeEntityObjectInfo);
        }

        [HttpPost("localizable-entity/inject")]
        [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
        public InjectLocalizableMapEntityIntoEdgeResponse InjectLocalizableMapEntityIntoEdge([FromBody, Required] InjectLocalizableMapEntityIntoEdgeObjectInfo
            injectLocalizableMapEntityIntoEdgeObjectInfo)
        {
            // The entity is created and saved first, because the split reads its location for the
            // cut point and reloads it by id to link it after the shortened edge.
            var localizableEntity = mapEntitiesControllerService.CreateLocalizableMapEntity(injectLocalizableMapEntityIntoEdgeObjectInfo);

            // The original edge keeps the part up to the entity and now leads into it; the new
            // edge starts at the entity and takes over the original's next links.
            var edgeMapEntitySplit = mapEntitiesControllerService.SplitEdgeMapEntity(localizableEntity, injectLocalizableMapEntityIntoEdgeObjectInfo.EdgeId);

            return new InjectLocalizableMapEntityIntoEdgeResponse()
            {
                LocalizableEntity = localizableEntity,
                ModifiedEdge = edgeMapEntitySplit.ModifiedEdgeMapEntity,
                NewEdge = edgeMapEntitySplit.NewEdgeMapEntity
            };
        }
    }
}
