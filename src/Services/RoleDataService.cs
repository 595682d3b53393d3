/*
 * Reads one organisation's roles through the shared context, so role names can be matched to role
 * ids.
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
    public class RoleDataService : IRoleDataService
    {
        private readonly EFCoreODataProvider _dbContext;

        public RoleDataService(EFCoreODataProvider dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<List<Role>> GetRoles(Guid organisationId)
        {
            // An organisation without roles gives an empty list, not null.
            return await _dbContext.Roles.Where(x => x.OrganisationId == organisationId).ToListAsync();
        }
    }
}
