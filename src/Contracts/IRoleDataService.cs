/*
 * Lists the roles that one organisation defines.
 */
using Administration.Data.Models.Structure;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Administration.Data.Contracts
{
    public interface IRoleDataService
    {
        Task<List<Role>> GetRoles(Guid organisationId);
    }
}
