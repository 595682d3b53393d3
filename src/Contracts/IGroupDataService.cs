/*
 * Looks up a group id by reference, lists a tenant's groups and creates a group for a tenant given
 * as text.
 */
using Administration.Data.Models.Structure;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Administration.Data.Contracts
{
    public interface IGroupDataService
    {
        Task<Guid?> GetGroupIdByReferenceAsync(string reference);

        Task<List<Group>> GetGroupsByTenantId(Guid tenantId);

        Task<Group> CreateGroup(Group group, string tenantId);
    }
}
