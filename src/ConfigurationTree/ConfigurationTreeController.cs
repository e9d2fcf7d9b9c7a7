/*
 * Serves configuration-tree nodes over HTTP. Each action asks the injected tree service for nodes,
 * converts them to DTOs with TreeNodeTranslator, and returns them through JsonContent from the
 * base class, which was handed the injected serializer. Class attributes apply the license filter
 * and the read-only configurator grant to every action.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree.Serialization;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;

namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree
{
    [ApiController]
    [Route("api/em2s.configuration/tree")]
    [ServiceFilter(typeof(LicenseCheckerFilter))]
    [ApiExplorerSettings(GroupName = ConfigurationApiGroupNames.DefaultV1)]
    [Grant(EmProfileGrant.AccessConfiguratorInReadOnlyMode)]
    public class ConfigurationTreeController : ConfigurationControllerBase
    {
        private readonly IConfigurationTreeService configurationTreeService;

        public ConfigurationTreeController(IConfigurationTreeService configurationTreeService, Em2sEntitiesJsonSerializer serializer) : base(serializer)
        {
            this.configurationTreeService = configurationTreeService;
        }

        /// <summary>
        /// Because of [Required] and [ApiController], a missing body fails model validation and
        /// returns 400 before the action runs.
        /// </summary>
        [HttpPost("entities")]
        public ActionResult<IEnumerable<TreeNodeDto>> GetEntityNodes([FromBody][Required] EntityNodeQuery query)
        {
            var dto = TreeNodeTranslator.ToDto(configurationTreeService.GetEntityNodes(query));
            return JsonContent(dto);
        }

        [HttpGet("roots")]
        public ActionResult<IEnumerable<TreeNodeDto>> GetRootNodes()
        {
            // The values of all the caller's role claims are passed as an array, which is empty
            // when the user has no role claims.
            var dto = TreeNodeTranslator.ToDto(configurationTreeService.GetRootNodes(this.User.FindAll(ClaimTypes.Role).Select(c => c.Value).ToArray()));
            return JsonContent(dto);
        }

        /// <summary>
        /// With [ApiController], this complex parameter is bound from the body even without
        /// [FromBody].
        /// </summary>
        [HttpPost("find")]
        public ActionResult<IEnumerable<TreeNodeDto>> FindEntityNodes([Required] FindEntityQuery query)
        {
            var dto = TreeNodeTranslator.ToDto(configurationTreeService.FindEntityNodes(query));
            return JsonContent(dto);
        }
    }
}
