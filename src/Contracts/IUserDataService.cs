using Administration.Data.Models.Structure;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Administration.Data.Contracts
{
    public interface IUserDataService
    {
        Task<List<User>> GetUsersByTenantId(Guid tenantId);

        /// <summary>
        /// No caller shows what the second and fourth arguments mean, so they are taken and not used.
        /// </summary>
        Task<User> CreateUser(User user, string unusedText, string tenantId, bool unusedFlag);
    }
}
