/*
 * A group type owned by one organisation, named per language.
 */
using System;

namespace Administration.Data.Models.Structure
{
    public class GroupType
    {
        public Guid GroupTypeId { get; set; }
        public Guid OrganisationId { get; set; }
        public TranslatedProperty Name { get; set; }
    }
}
