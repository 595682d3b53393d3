/*
 * Reads a tenant's languages through the shared context, in the order they were added to the
 * database.
 */
using Administration.Data.Contracts;
using Administration.Data.Utility;
using Microsoft.EntityFrameworkCore;
using Synemex.Tenant.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Administration.Data.Services
{
    public class TenantDataService : ITenantDataService
    {
        private readonly EFCoreODataProvider _dbContext;

        public TenantDataService(EFCoreODataProvider dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<List<LocalizationModel>> GetTenantLanguages(Guid tenantId)
        {
            // TenantId and Id exist only as shadow properties, so EF.Property reaches them; Id is
            // the int key SQLite assigns on insert, so adding en then nl gives the order en, nl.
            return await _dbContext.TenantLanguages
                .Where(x => EF.Property<Guid>(x, "TenantId") == tenantId)
                .OrderBy(x => EF.Property<int>(x, "Id"))
                .ToListAsync();
        }
    }
}
