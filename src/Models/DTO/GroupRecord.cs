using Administration.Data.Models.Structure;
using Administration.Data.Utility;
using System;

namespace Administration.Data.Models.DTO
{
    /// <summary>
    /// One sheet row of a group import; each translated property takes one column per tenant language.
    /// </summary>
    public class GroupRecord : IImportRecord
    {
        public TranslatedProperty Name { get; set; }
        public TranslatedProperty Description { get; set; }
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        public string OrgReference { get; set; }
        public string GroupTypeName { get; set; }

        [ExcelIgnore]
        public Guid OrganisationId { get; set; }
        [ExcelIgnore]
        public Guid GroupTypeId { get; set; }

        public string GetOrganisationReference()
        {
            return OrgReference;
        }
    }
}
