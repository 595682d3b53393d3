/*
 * Turns an organisation reference, as sheets give it, into the organisation's id through the
 * shared context.
 */
using Administration.Data.Contracts;
using Administration.Data.Utility;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Administration.Data.Services
{
    public class OrganisationDataService : IOrganisationDataService
    {
        private readonly EFCoreODataProvider _dbContext;

        public OrganisationDataService(EFCoreODataProvider dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<Guid?> GetOrganisationIdByReferenceAsync(string reference)
        {
            // The cast to Guid? makes an unknown reference give null instead of Guid.Empty; with
            // duplicate references one match comes back, in no set order.
            return await _dbContext.Organisations
                .Where(x => x.Reference == reference)
                .Select(x => (Guid?)x.OrganisationId)
                .FirstOrDefaultAsync();
        }
    }
}
