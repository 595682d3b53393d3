using Synemex.Tenant.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Administration.Data.Contracts
{
    public interface ITenantDataService
    {
        /// <summary>The tenant's languages in the order they were added.</summary>
        Task<List<LocalizationModel>> GetTenantLanguages(Guid tenantId);
    }
}
