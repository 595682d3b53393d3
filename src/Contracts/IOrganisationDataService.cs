/*
 * Finds an organisation's id from its reference, or null.
 */
using System;
using System.Threading.Tasks;

namespace Administration.Data.Contracts
{
    public interface IOrganisationDataService
    {
        Task<Guid?> GetOrganisationIdByReferenceAsync(string reference);
    }
}
