/*
 * Reads and writes groups through the shared context: a reference lookup, a tenant's groups with
 * their organisation and group type loaded, and creation of a group. CreateGroup assigns the
 * group's own id and tenant before saving, so callers pass neither.
 */
using Administration.Data.Contracts;
using Administration.Data.Models.Structure;
using Administration.Data.Utility;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Administration.Data.Services
{
    public class GroupDataService : IGroupDataService
    {
        private readonly EFCoreODataProvider _dbContext;

        public GroupDataService(EFCoreODataProvider dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<Guid?> GetGroupIdByReferenceAsync(string reference)
        {
            // The cast to Guid? makes an unknown reference give null instead of Guid.Empty; if
            // several groups share a reference, one of them is returned, in no set order.
            return await _dbContext.Groups
                .Where(x => x.Reference == reference)
                .Select(x => (Guid?)x.GroupId)
                .FirstOrDefaultAsync();
        }

        public async Task<List<Group>> GetGroupsByTenantId(Guid tenantId)
        {
            return await _dbContext.Groups
                .Where(x => x.TenantId == tenantId)
                .Include(x => x.Organisation)
                .Include(x => x.GroupType)
                .ToListAsync();
        }

        public async Task<Group> CreateGroup(Group group, string tenantId)
        {
            // Any GroupId or TenantId the caller set is replaced; a tenantId that is not a GUID
            // makes Guid.Parse throw before the group is added.
            group.GroupId = Guid.NewGuid();
            group.TenantId = Guid.Parse(tenantId);
            _dbContext.Groups.Add(group);
            await _dbContext.SaveChangesAsync();
            return group;
        }
    }
}
