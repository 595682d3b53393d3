// The library's one example: wires ImportExportService over a SQLite file administration.db in the
// working folder and runs its four jobs for one tenant.
// Usage: dotnet run --project example -- [groups.xlsx] [users.xlsx]
using Administration.Data.Models.DTO;
using Administration.Data.Models.Structure;
using Administration.Data.Services;
using Administration.Data.Utility;
using ClosedXML.Excel;
using Microsoft.Extensions.Logging.Abstractions;
using Synemex.Tenant.Core.Models;
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

// A fixed tenant id, so each run against the same administration.db works on the rows an earlier
// run seeded.
var tenantId = new Guid("6f1c2a4e-0b7d-4c59-9e21-3a8d5f0c7b12");
var connectionProvider = new ConnectionProvider("Data Source=administration.db");
using var db = new EFCoreODataProvider(connectionProvider);
// EnsureCreated builds the schema from the context's model only when the database does not exist
// yet; it leaves the tables of an existing file as they are.
db.Database.EnsureCreated();
// Every data service shares the one context db, so they all work through the same change tracker.
var service = new ImportExportService(connectionProvider, new JsonSerializerOptions(), new OrganisationDataService(db), new GroupTypeDataService(db),
    new GroupDataService(db), new UserDataService(db), new RoleDataService(db), new TenantDataService(db), db, NullLogger<ImportExportService>.Instance);

// Reference data that fits the template's example rows.
if (!db.Organisations.Any())
{
    // GetTenantLanguages returns languages in the order they were added, so en comes before nl in
    // each per-language column pair.
    foreach (var name in new[] { "en", "nl" })
    {
        var language = new LocalizationModel { Name = name };
        db.Add(language);
        // TenantId is a shadow property of LocalizationModel, so it can only be set through the
        // change-tracker entry.
        db.Entry(language).Property("TenantId").CurrentValue = tenantId;
    }
    // n runs over 2 and 3 to match the template's example rows 2 and 3, which name OrgRef2, Group
    // Type 2, Role 2, Group Role 2 and GroupRef2, and likewise for 3.
    for (int n = 2; n <= 3; n++)
    {
        var organisation = new Organisation { OrganisationId = Guid.NewGuid(), Reference = $"OrgRef{n}" };
        var groupType = new GroupType { GroupTypeId = Guid.NewGuid(), OrganisationId = organisation.OrganisationId, Name = new TranslatedProperty { ["en"] = $"Group Type {n}", ["nl"] = $"Groepstype {n}" } };
        db.AddRange(organisation, groupType,
            new Role { RoleId = Guid.NewGuid(), OrganisationId = organisation.OrganisationId, Name = new TranslatedProperty { ["en"] = $"Role {n}", ["nl"] = $"Rol {n}" } },
            new Role { RoleId = Guid.NewGuid(), OrganisationId = organisation.OrganisationId, Name = new TranslatedProperty { ["en"] = $"Group Role {n}", ["nl"] = $"Groepsrol {n}" } },
            new Group { GroupId = Guid.NewGuid(), Reference = $"GroupRef{n}", TenantId = tenantId, OrganisationId = organisation.OrganisationId, GroupTypeId = groupType.GroupTypeId,
                Name = new TranslatedProperty { ["en"] = $"Group {n}", ["nl"] = $"Groep {n}" }, Description = new TranslatedProperty { ["en"] = $"Example group {n}", ["nl"] = $"Voorbeeldgroep {n}" } });
    }
    // One save writes everything added above; the Any() guard keeps later runs from seeding again.
    db.SaveChanges();
}

File.WriteAllBytes("groups-template.xlsx", await service.GenerateImportTemplate<GroupRecord>(tenantId.ToString()));
File.WriteAllBytes("users-template.xlsx", await service.GenerateImportTemplate<UserRecord>(tenantId.ToString()));
Console.WriteLine("Wrote groups-template.xlsx and users-template.xlsx");

// Without arguments the templates written above are read back, so their example rows are validated
// and imported.
await ValidateAndImport<GroupRecord>(args.Length > 0 ? args[0] : "groups-template.xlsx");
await ValidateAndImport<UserRecord>(args.Length > 1 ? args[1] : "users-template.xlsx");

File.WriteAllBytes("groups-export.xlsx", await service.ExportRecords<GroupRecord>(tenantId));
File.WriteAllBytes("users-export.xlsx", await service.ExportRecords<UserRecord>(tenantId));
foreach (var export in new[] { "groups-export.xlsx", "users-export.xlsx" })
{
    using var workbook = new XLWorkbook(export);
    // The first row holds the headers, so a sheet whose last used row is 3 holds 2 records.
    Console.WriteLine($"{export}: {workbook.Worksheet(1).LastRowUsed().RowNumber() - 1} rows");
}

async Task ValidateAndImport<T>(string path) where T : IImportRecord, new()
{
    using var stream = File.OpenRead(path);
    var results = await service.ValidateImportRecordsFromStream<T>(stream, tenantId.ToString());
    for (int i = 0; i < results.Count; i++)
    {
        // The row number is i + 2 because sheet row 1 holds the headers; an invalid row prints its
        // errors joined by semicolons.
        Console.WriteLine($"{path} row {i + 2}: {(results[i].IsValid ? "valid" : string.Join("; ", results[i].ValidationErrors))}");
    }
    // Only records without errors go to ImportRecords; the others are only printed above.
    var imported = await service.ImportRecords(results.Where(x => x.IsValid).Select(x => x.ImportObject).ToList(), tenantId.ToString());
    foreach (var message in imported.Messages)
    {
        Console.WriteLine($"{message.MessageType}: {message.Message}");
    }
}
