/*
 * Contract that supplies client metadata: form metadata, hierarchy rules, object types and a
 * read-only list of drop-down list type names.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services
{
  public interface IMetadataControllerService
  {
    List<ClientFormMetadata> GetFormMetadata();
    List<ClientFormHierarchyRules> GetHierarchyRules();
    ClientObjectType[] GetMetadata();
    ReadOnlyCollection<string> GetDropDownListTypes();
  }
}
