/*
 * Reads group types for one organisation through the shared context; each call queries the
 * database again.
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
    public class GroupTypeDataService : IGroupTypeDataService
    {
        private readonly EFCoreODataProvider _dbContext;

        public GroupTypeDataService(EFCoreODataProvider dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<List<GroupType>> GetGroupTypes(Guid organisationId)
        {
            // An organisation without group types gives an empty list, not null.
            return await _dbContext.GroupTypes.Where(x => x.OrganisationId == organisationId).ToListAsync();
        }
    }
}
