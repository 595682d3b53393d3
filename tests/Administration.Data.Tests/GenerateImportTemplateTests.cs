/*
 * Checks both templates: a header row in property order, in which each translated field takes one
 * column per tenant language, followed by exactly two example rows. The example rows, numbered 2
 * and 3 after their sheet rows, name OrgRef2, Group Type 2 and the like, the same names the
 * example program seeds, so the templates validate against that data.
 */
using Administration.Data.Models.DTO;
using System.Threading.Tasks;
using Xunit;

namespace Administration.Data.Tests
{
    public class GenerateImportTemplateTests
    {
        [Fact]
        public async Task TemplatesHoldTheHeadersPerLanguageAndTwoExampleRows()
        {
            using var database = new TestDatabase();

            var groups = TestDatabase.ReadSheet(await database.Service.GenerateImportTemplate<GroupRecord>(database.TenantId.ToString()));
            // Translated fields spread into one column per tenant language, in language order, as
            // Name(en) and Name(nl).
            Assert.Equal(new[] { "Name(en)", "Name(nl)", "Description(en)", "Description(nl)", "StartDate", "EndDate", "OrgReference", "GroupTypeName" }, groups[0]);
            // One header row and two example rows.
            Assert.Equal(3, groups.Length);
            for (int row = 2; row <= 3; row++)
            {
                var values = groups[row - 1];
                Assert.Equal(new[] { $"Group Name {row} (en)", $"Group Name {row} (nl)", $"Group Description {row} (en)", $"Group Description {row} (nl)" }, values[..4]);
                // Each example row's EndDate is later than its StartDate.
                Assert.True(System.DateTimeOffset.Parse(values[5]) > System.DateTimeOffset.Parse(values[4]));
                Assert.Equal(new[] { $"OrgRef{row}", $"Group Type {row}" }, values[6..]);
            }

            var users = TestDatabase.ReadSheet(await database.Service.GenerateImportTemplate<UserRecord>(database.TenantId.ToString()));
            Assert.Equal(new[] { "FirstName", "LastName", "Email", "OrgReference", "OrganisationRole", "ExternalIdentifier", "GroupReference1", "GroupRole1", "GroupReference2", "GroupRole2" }, users[0]);
            Assert.Equal(3, users.Length);
            for (int row = 2; row <= 3; row++)
            {
                // User example rows leave both names and the second group pair empty and fill
                // everything else with the row number.
                Assert.Equal(new[] { "", "", $"user{row}@example.com", $"OrgRef{row}", $"Role {row}", $"ExtId{row}", $"GroupRef{row}", $"Group Role {row}", "", "" }, users[row - 1]);
            }
        }
    }
}
