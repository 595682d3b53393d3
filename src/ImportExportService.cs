/*
 * Moves user and group records between Excel workbooks and the tenant's data services. An uploaded
 * workbook is read row by row into IImportRecord objects by reflection, with each translated
 * property spread over one column per tenant language. Every record then goes through
 * ValidateImportRecords, which looks up organisation, role, group and group type IDs and writes
 * them back into the record. ImportRecords expects those validated records, because ImportObject
 * builds User and Group entities from the IDs that validation filled in. ExportRecords and
 * GenerateImportTemplate go the other way, writing property names as headers and one record per
 * row with ClosedXML.
 */
using Administration.Data.Contracts;
using Administration.Data.Models.DTO;
using Administration.Data.Models.Structure;
using Administration.Data.Utility;
using ClosedXML.Excel;
using ExcelDataReader;
using Microsoft.Extensions.Logging;
using Synemex.Tenant.Core.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace Administration.Data.Services
{
    public class ImportExportService : IImportExportService
    {
        private readonly IConnectionProvider _connectionProvider;
        private readonly IOrganisationDataService _organisationDataService;
        private readonly IGroupTypeDataService _groupTypeDataService;
        private readonly IUserDataService _userDataService;
        private readonly IGroupDataService _groupDataService;
        private readonly IRoleDataService _roleDataService;
        private readonly JsonSerializerOptions _jsonSerializerOptions;
        private readonly ILogger _logger;
        private readonly ITenantDataService _tenantDataService;
        private readonly EFCoreODataProvider _dbContext;

        /// <summary>
        /// Only stores the injected services; no lookups happen until a public method is called.
        /// </summary>
        public ImportExportService(IConnectionProvider connectionProvider, JsonSerializerOptions jsonSerializerOptions, IOrganisationDataService organisationDataService
            , IGroupTypeDataService groupTypeDataService, IGroupDataService groupDataService, IUserDataService userDataService, IRoleDataService roleDataService, ITenantDataService tenantDataService, EFCoreODataProvider dbContext, ILogger<ImportExportService> log)
        {
            _connectionProvider = connectionProvider;
            _jsonSerializerOptions = jsonSerializerOptions;
            _organisationDataService = organisationDataService;
            _groupTypeDataService = groupTypeDataService;
            _groupDataService = groupDataService;
            _userDataService = userDataService;
            _roleDataService = roleDataService;
            _tenantDataService = tenantDataService;
            _dbContext = dbContext;
            _logger = log;
        }

        static ImportExportService()
        {
            // ExcelDataReader needs the code page encodings (such as 1252) for every workbook it reads.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Returns one ValidationResult per data row of the first worksheet, in sheet order, and
        /// writes nothing to storage. tenantId must be a GUID string, because Guid.Parse throws
        /// FormatException otherwise before any record is built.
        /// </summary>
        public async Task<List<ValidationResult<T>>> ValidateImportRecordsFromStream<T>(Stream stream, string tenantId) where T : IImportRecord, new()
        {
            var validationResults = new List<ValidationResult<T>>();

            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                // With UseHeaderRow the first sheet row becomes the column names, so Rows holds
                // only data rows and cells can be looked up by header text such as FirstName.
                var dataSet = reader.AsDataSet(new ExcelDataSetConfiguration()
                {
                    ConfigureDataTable = (_) => new ExcelDataTableConfiguration()
                    {
                        UseHeaderRow = true
                    }
                });

                // Only the first worksheet is read; any further sheets in the workbook are
                // ignored.
                var worksheet = dataSet.Tables[0];
                var rowCount = worksheet.Rows.Count;
                var records = new List<T>();

                // Get all properties of type T
                var properties = typeof(T).GetProperties();

                // Languages are fetched once and reused both for the translated columns of every
                // row and for validation, so the order of this list decides which language is
                // tried first when roles are matched.
                var languages = await _tenantDataService.GetTenantLanguages(Guid.Parse(tenantId));
                for (int i = 0; i < rowCount; i++)
                {
                    var row = worksheet.Rows[i];
                    var record = new T();

                    foreach (var property in properties)
                    {
                        // Properties marked ExcelIgnore are never read, even if the sheet contains
                        // a column with their name, so they keep whatever value new T() gave them.
                        if (property.GetCustomAttribute<ExcelIgnoreAttribute>() == null)
                        {
                            if (property.PropertyType == typeof(TranslatedProperty))
                            {
                                var translatedValue = new TranslatedProperty();

                                // Dynamically handle translations based on language headers
                                foreach (var lang in languages)
                                {
                                    // Translated columns are named after the property plus the
                                    // language name in parentheses, e.g. a property Name with
                                    // tenant language en reads column Name(en), the same header
                                    // GenerateImportTemplate writes.
                                    var langColumnName = property.Name + "(" + lang.Name + ")";
                                    if (row.Table.Columns.Contains(langColumnName))
                                    {
                                        var langValue = row[langColumnName];
                                        // Blank cells arrive as DBNull, so a missing translation
                                        // leaves that language key absent rather than set to an
                                        // empty string.
                                        if (langValue != null && langValue != DBNull.Value)
                                        {
                                            translatedValue[lang.Name] = langValue.ToString();
                                        }
                                    }
                                }
                                // The TranslatedProperty is assigned even when no language column
                                // exists, leaving an empty object that ValidateImportRecords then
                                // reports once per tenant language.
                                property.SetValue(record, translatedValue);
                            }

                            // Handle standard properties
                            if (row.Table.Columns.Contains(property.Name))
                            {
                                // Matching is by header text equal to the property name; a
                                // property with no matching column keeps its default value.
                                var value = row[property.Name];
                                if (value != null && value != DBNull.Value)
                                {
                                    if (property.PropertyType == typeof(DateTimeOffset) || property.PropertyType == typeof(DateTimeOffset?))
                                    {
                                        // An unparseable date is skipped without recording an
                                        // error here, so the property keeps its default and only
                                        // data annotations later can flag it.
                                        if (DateTimeOffset.TryParse(value.ToString(), out var dateTimeOffset))
                                        {
                                            property.SetValue(record, dateTimeOffset);
                                        }
                                    }
                                    else
                                    {
                                        // Every other non-null cell is stored as its text, so
                                        // numbers and dates in non-date properties arrive in their
                                        // ToString form.
                                        property.SetValue(record, value.ToString());
                                    }
                                }
                            }
                        }
                    }

                    records.Add(record);
                }
                // Validation runs once over the whole list after every row is parsed, and it
                // resolves database IDs into the records as a side effect.
                validationResults.AddRange(await ValidateImportRecords(records, languages));
            }

            return validationResults;
        }


        /// <summary>
        /// Imports each record independently, in list order, producing exactly one message per
        /// input record: Information on success, Error on a null result or an exception. A failure
        /// does not stop the remaining records, and only successful results go into
        /// ImportedObjects, so that list can be shorter than the message list.
        /// </summary>
        public async Task<ImportReturnResult> ImportRecords<T>(List<T> importObjects, string tenantId) where T : IImportRecord
        {
            var importResult = new ImportReturnResult();

            foreach (var importObject in importObjects)
            {
                try
                {
                    // Records are expected to have been through ValidateImportRecords first,
                    // because the OrganisationId, RoleId, GroupTypeId and group assignments used
                    // to build entities are filled in there.
                    var result = await ImportObject(importObject, tenantId);

                    // ImportObject returns null for any type other than UserRecord or GroupRecord,
                    // and also when the data service itself returns null.
                    if (result != null)
                    {
                        var importMessage = new ImportReturnMessage
                        {
                            MessageType = "Information",
                            Message = typeof(T).Name + " successfully imported"
                        };

                        importResult.ImportedObjects.Add(result);

                        importResult.Messages.Add(importMessage);
                    }
                    else
                    {
                        var importMessage = new ImportReturnMessage
                        {
                            MessageType = "Error",
                            Message = "Failed to create " + typeof(T).Name
                        };
                        importResult.Messages.Add(importMessage);
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is kept; the exception is neither logged nor
                    // rethrown.
                    var importMessage = new ImportReturnMessage
                    {
                        MessageType = "Error",
                        Message = "Error occurred while creating " + typeof(T).Name + ": " + ex.Message
                    };

                    importResult.Messages.Add(importMessage);
                }
            }

            return importResult;
        }

        /// <summary>
        /// Builds a workbook of all the tenant's users or groups; any other T throws
        /// NotSupportedException before the tenant's languages are fetched. The file is produced
        /// only if every mapped record passes ValidateImportRecords; otherwise a generic Exception
        /// is thrown and no bytes are returned.
        /// </summary>
        public async Task<byte[]> ExportRecords<T>(Guid tenantId) where T : IImportRecord, new()
        {
            IEnumerable<T> records = null;

            // Handle different types of records
            if (typeof(T) == typeof(Models.DTO.UserRecord))
            {
                var users = await _userDataService.GetUsersByTenantId(tenantId);
                // ToList materialises the records, so they can be enumerated twice, once by
                // validation and once by the worksheet writer.
                records = users.Select(user =>
                {
                    // Role names are translated, so the first value of the name dictionary is
                    // exported, whichever language that is; ToDictionary throws ArgumentException
                    // if one user has two group links with the same GroupId.
                    var record = new Models.DTO.UserRecord
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        Email = user.Email,
                        OrgReference = user.Organisation.Reference,
                        OrganisationRole = user.Role.Name.Values.FirstOrDefault(),
                        ExternalIdentifier = user.ExternalIdentifier,
                        GroupRoleDictionary = user.Groups.ToDictionary(
                            g => g.GroupId,
                            g => g.GroupRoleId
                        )
                    };

                    // The cast goes through object because the compiler cannot convert UserRecord
                    // to the type parameter T directly; it succeeds at run time because T was just
                    // checked to be UserRecord.
                    return (T)(object)record;
                }).ToList();
            }
            else if (typeof(T) == typeof(Models.DTO.GroupRecord))
            {
                var groups = await _groupDataService.GetGroupsByTenantId(tenantId);
                records = groups.Select(group =>
                {
                    var record = new Models.DTO.GroupRecord
                    {
                        Name = group.Name,
                        Description = group.Description,
                        StartDate = group.StartDate,
                        EndDate = group.EndDate,
                        OrgReference = group.Organisation.Reference,
                        GroupTypeName = group.GroupType.Name.Values.FirstOrDefault()
                    };

                    return (T)(object)record;
                }).ToList();
            }
            else
            {
                throw new NotSupportedException("Export for " + typeof(T).Name + " is not supported.");
            }

            var languages = await _tenantDataService.GetTenantLanguages(tenantId);

            // Validate records
            var validationResults = await ValidateImportRecords(records, languages);

            // All returns true for an empty sequence, so a tenant with no users or groups still
            // gets a workbook holding only the header row. Validation also writes resolved IDs
            // back into the mapped records before they are written, and for users it replaces
            // GroupRoleDictionary with what the GroupReference properties yield.
            if (validationResults.All(x => x.IsValid))
            {
                using (var workbook = new XLWorkbook())
                {
                    // The sheet name is the type name plus s, e.g. UserRecords.
                    var worksheet = workbook.Worksheets.Add(typeof(T).Name + "s");

                    // Get all properties of the type T using reflection
                    var properties = typeof(T).GetProperties();

                    // Write headers for each property
                    int headerRow = 1;
                    int columnIndex = 1;

                    // Each non-ignored property gets exactly one column here, translated
                    // properties included; the per-language split used by GenerateImportTemplate
                    // is not applied.
                    foreach (var property in properties)
                    {
                        if (property.GetCustomAttribute<ExcelIgnoreAttribute>() == null)
                        {
                            // Add the property name as the header
                            worksheet.Cell(headerRow, columnIndex).Value = property.Name;
                            columnIndex++;
                        }
                    }

                    // Write record data to the worksheet
                    int row = 2;  // Data rows start from row 2
                    foreach (var record in records)
                    {
                        // Start new row for each record
                        columnIndex = 1;

                        // Iterate through each property and write its value
                        foreach (var property in properties)
                        {
                            // Header and data loops apply the same ExcelIgnore filter in the same
                            // property order, which keeps each value under its header; a null
                            // value leaves its cell empty but still advances the column.
                            if (property.GetCustomAttribute<ExcelIgnoreAttribute>() == null)
                            {
                                var value = property.GetValue(record);
                                if (value != null)
                                {
                                    // Values are written as ToString text, so dates follow the
                                    // current culture's format and the cell holds text rather than
                                    // an Excel date.
                                    worksheet.Cell(row, columnIndex).Value = value.ToString();
                                }
                                columnIndex++;
                            }
                        }

                        row++;
                    }

                    // Save the workbook to a byte array
                    using (var stream = new MemoryStream())
                    {
                        // SaveAs into the MemoryStream and ToArray give the complete xlsx bytes
                        // before both using blocks dispose their objects.
                        workbook.SaveAs(stream);
                        return stream.ToArray();
                    }
                }
            }

            // Reached only when at least one record failed validation; the message does not say
            // which records failed.
            throw new Exception("Validation failed for exported " + typeof(T).Name + "s.");
        }

        #region Private

        /// <summary>
        /// Validates records in order and returns one result per record, collecting every error
        /// instead of stopping at the first. OrganisationId is set first because ValidateUserRecord
        /// and ValidateGroupRecord use it to fetch roles and group types. An exception in any step
        /// is logged and adds a generic error, errors already added are kept, and the loop moves on
        /// to the next record.
        /// </summary>
        private async Task<List<ValidationResult<T>>> ValidateImportRecords<T>(IEnumerable<T> records, List<LocalizationModel> languages) where T : IImportRecord
        {
            var validationResults = new List<ValidationResult<T>>();

            foreach (var record in records)
            {
                var validationResult = new ValidationResult<T>
                {
                    ImportObject = record,
                    ValidationErrors = new List<string>()
                };

                try
                {
                    // Validate organisation reference
                    var organisationReference = record.GetOrganisationReference();
                    // A null ID means no organisation has this reference; nothing is then written,
                    // so OrganisationId keeps its previous value for the later role and group type
                    // lookups.
                    var organisationId = await _organisationDataService.GetOrganisationIdByReferenceAsync(organisationReference);
                    if (organisationId != null)
                    {
                        // Set by reflection and only if the record has a property named
                        // OrganisationId; otherwise the found ID is dropped without an error.
                        record.GetType().GetProperty("OrganisationId")?.SetValue(record, organisationId);
                    }
                    else
                    {
                        validationResult.ValidationErrors.Add("No organisation can be found with this reference.");
                    }

                    // Validate TranslatedProperty fields based on supported languages
                    var translatedProperties = typeof(T)
                        .GetProperties()
                        .Where(p => p.PropertyType == typeof(TranslatedProperty));

                    foreach (var property in translatedProperties)
                    {
                        // A null TranslatedProperty makes ContainsKey throw, which the catch below
                        // turns into the generic unexpected-error message instead of per-language
                        // errors.
                        var translation = (TranslatedProperty)property.GetValue(record);
                        // Each tenant language without a non-empty value adds its own error, e.g.
                        // an empty Name with languages en and fr gives two errors.
                        foreach (var lang in languages)
                        {
                            // Ensure translation exists for each supported language
                            if (!translation.ContainsKey(lang.Name) || string.IsNullOrEmpty(translation[lang.Name]))
                            {
                                validationResult.ValidationErrors.Add(property.Name + " is required for language: " + lang.Name);
                            }
                        }
                    }

                    // Additional validation for specific types
                    if (record is UserRecord userRecord)
                    {
                        // These helpers add errors to the same result and write further IDs into
                        // the record; their return value is not used.
                        await ValidateUserRecord(validationResult, userRecord, languages);
                    }

                    if (record is GroupRecord groupRecord)
                    {
                        await ValidateGroupRecord(validationResult, groupRecord, languages);
                    }

                    // General data annotation validation
                    var validationContext = new System.ComponentModel.DataAnnotations.ValidationContext(record);
                    var dataAnnotationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
                    // validateAllProperties set to true makes every validation attribute run, not
                    // just Required, and each failure message is appended after the lookup errors.
                    System.ComponentModel.DataAnnotations.Validator.TryValidateObject(record, validationContext, dataAnnotationResults, true);
                    validationResult.ValidationErrors.AddRange(dataAnnotationResults.Select(r => r.ErrorMessage));
                }
                catch (Exception ex)
                {
                    // The full exception goes only to the log; the record's result gets the
                    // generic message.
                    _logger.LogError(ex, "An error occurred during import validation.");
                    validationResult.ValidationErrors.Add("An unexpected error occurred during validation. Please try again.");
                }

                validationResults.Add(validationResult);
            }

            return validationResults;
        }

        /// <summary>
        /// Resolves a user's organisation role and numbered group assignments by matching names
        /// against the organisation's roles in each tenant language in turn. An organisation role
        /// or group role that matches no name adds no error: RoleId becomes Guid.Empty and the
        /// group role becomes null.
        /// </summary>
        private async Task<ValidationResult<T>> ValidateUserRecord<T>(ValidationResult<T> validationResult, UserRecord userRecord, List<LocalizationModel> languages)
        {
            var groupDictionary = new Dictionary<Guid, Guid?>();

            // Resolves the organisation role the way group roles are resolved below.
            var organisationRoles = await _roleDataService.GetRoles(userRecord.OrganisationId);
            foreach (var language in languages)
            {
                // Languages are tried in list order and the first match wins, e.g. with en then
                // fr, a role whose en name equals OrganisationRole is taken on the first pass even
                // if another role has that text as its fr name.
                userRecord.RoleId = organisationRoles.Where(x => x.Name[language.Name] == userRecord.OrganisationRole).FirstOrDefault()?.RoleId ?? Guid.Empty;
                if (userRecord.RoleId != Guid.Empty) break;
            }

            // Walks GroupReference1/GroupRole1, GroupReference2/GroupRole2 and so on, stopping at
            // the first index where either property is missing from the type; with pairs 1 to 3
            // defined, the loop reads three pairs and stops at i = 4.
            int i = 1;
            while (true)
            {
                var groupReferenceProperty = userRecord.GetType().GetProperty($"GroupReference{i}");
                var groupRoleProperty = userRecord.GetType().GetProperty($"GroupRole{i}");

                if (groupReferenceProperty == null || groupRoleProperty == null) break;

                var groupReference = groupReferenceProperty.GetValue(userRecord)?.ToString();
                var groupRole = groupRoleProperty.GetValue(userRecord)?.ToString();

                // An empty reference is skipped without error, so a filled pair 3 after an empty
                // pair 2 is still processed.
                if (!string.IsNullOrEmpty(groupReference))
                {
                    var groupId = await _groupDataService.GetGroupIdByReferenceAsync(groupReference);
                    if (groupId != null)
                    {
                        // The same organisation role list is fetched again for every group found,
                        // and group roles are matched against it.
                        var roles = await _roleDataService.GetRoles(userRecord.OrganisationId);

                        Guid? roleId = null;
                        foreach (var language in languages)
                        {
                            roleId = roles.Where(x => x.Name[language.Name] == groupRole).FirstOrDefault()?.RoleId;
                            if (roleId.HasValue) break;
                        }

                        // Add throws if two pairs point to the same group; the catch in
                        // ValidateImportRecords then reports the generic error for the record.
                        groupDictionary.Add((Guid)groupId, roleId);
                    }
                    else
                    {
                        validationResult.ValidationErrors.Add("Group reference " + groupReference + " doesn't relate to any groups");
                    }
                }
                i++;
            }

            // The new dictionary replaces any earlier value and is what ImportObject turns into
            // Group links.
            userRecord.GroupRoleDictionary = groupDictionary;
            return validationResult;
        }


        /// <summary>
        /// Finds the group type whose name, in any language, equals GroupTypeName and writes its ID
        /// into the record. When the organisation has no group types at all, no error is added and
        /// GroupTypeId is left unchanged; only a non-empty list with no match reports an error.
        /// </summary>
        private async Task<ValidationResult<T>> ValidateGroupRecord<T>(ValidationResult<T> validationResult, GroupRecord groupRecord, List<LocalizationModel> languages)
        {
            var groupTypes = await _groupTypeDataService.GetGroupTypes(groupRecord.OrganisationId);
            if (groupTypes.Count > 0)
            {
                // Values.Contains compares whole strings exactly, so any difference in case or
                // spacing fails to match; if several types share the name, the first in the list
                // wins.
                var groupType = groupTypes.FirstOrDefault(x => x.Name.Values.Contains(groupRecord.GroupTypeName));
                if (groupType != null)
                {
                    groupRecord.GroupTypeId = groupType.GroupTypeId;
                }
                else
                {
                    validationResult.ValidationErrors.Add("No group type with this name");
                }
            }

            return validationResult;
        }

        /// <summary>
        /// Turns a validated record into an entity and creates it through the matching data
        /// service, returning whatever that service returns. Types other than UserRecord and
        /// GroupRecord get null, which ImportRecords reports as a failed creation.
        /// </summary>
        private async Task<object> ImportObject<T>(T importObject, string tenantId) where T : IImportRecord
        {
            if (importObject is UserRecord userRecord)
            {
                var groups = new List<Group>();

                // Each dictionary entry becomes one Group link holding only the group ID and the
                // role ID, which is null when no role name matched.
                if (userRecord.GroupRoleDictionary != null)
                {
                    foreach (var group in userRecord.GroupRoleDictionary)
                    {
                        var importGroup = new Group
                        {
                            GroupId = group.Key,
                            GroupRoleId = group.Value
                        };

                        groups.Add(importGroup);
                    }
                }

                // Imported users are created already marked Verified, with the IDs resolved during
                // validation.
                var user = new User
                {
                    OrganisationId = userRecord.OrganisationId,
                    FirstName = userRecord.FirstName,
                    LastName = userRecord.LastName,
                    Email = userRecord.Email,
                    RoleId = userRecord.RoleId,
                    ExternalIdentifier = userRecord.ExternalIdentifier,
                    Verified = true,
                    Groups = groups
                };

                return await _userDataService.CreateUser(user, "", tenantId, false);
            }
            else if (importObject is GroupRecord groupRecord)
            {
                // New groups start unarchived and not integrated, with an empty user list and no
                // role.
                var group = new Group
                {
                    OrganisationId = groupRecord.OrganisationId,
                    GroupTypeId = groupRecord.GroupTypeId,
                    Name = groupRecord.Name,
                    Description = groupRecord.Description,
                    StartDate = groupRecord.StartDate,
                    EndDate = groupRecord.EndDate,
                    Archived = false,
                    Integrated = false,
                    Users = new List<User>(),
                    Role = null
                };

                return await _groupDataService.CreateGroup(group, tenantId);
            }
            else
            {
                // Return null if the type is neither UserRecord nor GroupRecord
                return null;
            }
        }

        /// <summary>
        /// Produces an xlsx whose header row matches what ValidateImportRecordsFromStream reads:
        /// one column per non-ignored property, with each translated property spread over one
        /// column per tenant language. Rows 2 and 3 hold example data for GroupRecord and
        /// UserRecord; any other T gets the header row only.
        /// </summary>
        public async Task<byte[]> GenerateImportTemplate<T>(string tenantId) where T : IImportRecord, new()
        {
            using (var workbook = new XLWorkbook())
            {
                // The sheet name is the type name plus " Import Template"; Excel sheet names may
                // not exceed 31 characters, and GroupRecord gives 27.
                var worksheet = workbook.Worksheets.Add(typeof(T).Name + " Import Template");

                // Get all properties of type T
                var properties = typeof(T).GetProperties();
                // tenantId must parse as a GUID, or Guid.Parse throws before any content is saved.
                var languages = await _tenantDataService.GetTenantLanguages(Guid.Parse(tenantId));

                // Write the header row, skipping properties with ExcelIgnore attribute
                int colIndex = 1;
                foreach (var property in properties)
                {
                    if (property.GetCustomAttribute<ExcelIgnoreAttribute>() == null)
                    {
                        if (property.PropertyType == typeof(TranslatedProperty))
                        {
                            // Dynamically handle TranslatedProperty for each language
                            foreach (var lang in languages)
                            {
                                // For a property Name and languages en and fr this writes Name(en)
                                // then Name(fr), in the order the tenant's languages are returned.
                                worksheet.Cell(1, colIndex).Value = property.Name + "(" + lang.Name + ")";
                                colIndex++;
                            }
                        }
                        else
                        {
                            // Handle regular properties
                            worksheet.Cell(1, colIndex).Value = property.Name;
                            colIndex++;
                        }
                    }
                }

                // Populate example rows (for UserRecord or GroupRecord)
                if (typeof(T) == typeof(GroupRecord))
                {
                    GenerateGroupData(worksheet, properties, languages);
                }

                if (typeof(T) == typeof(UserRecord))
                {
                    GenerateUserData(worksheet, properties, languages);
                }

                using (var stream = new MemoryStream())
                {
                    workbook.SaveAs(stream);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Fills rows 2 and 3 with sample group values, first building a GroupRecord and then
        /// writing it out with the same column walk as the header row. Properties that are neither
        /// named below nor translated stay at their default and produce an empty cell through
        /// Convert.ToString.
        /// </summary>
        private void GenerateGroupData(IXLWorksheet worksheet, PropertyInfo[] properties, List<LocalizationModel> languages)
        {
            // Only spreads the sample dates, so the dates differ on every call.
            var random = new Random();

            for (int exampleIndex = 2; exampleIndex <= 3; exampleIndex++)
            {
                var groupRecord = new GroupRecord();

                foreach (var property in properties)
                {
                    if (property.GetCustomAttribute<ExcelIgnoreAttribute>() == null)
                    {
                        if (property.PropertyType == typeof(TranslatedProperty))
                        {
                            var translatedValue = new TranslatedProperty();
                            foreach (var lang in languages)
                            {
                                var translatedText = $"Group {property.Name} {exampleIndex} ({lang.Name})";
                                translatedValue[lang.Name] = translatedText;
                            }
                            property.SetValue(groupRecord, translatedValue);
                        }
                        else
                        {
                            if (property.Name == "StartDate")
                            {
                                // Random.Next excludes its upper bound, so start dates fall 1 to
                                // 29 days ahead and end dates 31 to 364 days ahead, keeping every
                                // sample end date after its start date.
                                var date = DateTimeOffset.Now.AddDays(random.Next(1, 30));
                                // date.Date drops the time of day and yields a DateTime, which the
                                // DateTimeOffset constructor gives the machine's local offset.
                                property.SetValue(groupRecord, new DateTimeOffset(date.Date));
                            }
                            else if (property.Name == "EndDate")
                            {
                                var date = DateTimeOffset.Now.AddDays(random.Next(31, 365));
                                property.SetValue(groupRecord, new DateTimeOffset(date.Date));
                            }
                            else if (property.Name == "OrgReference")
                            {
                                // Sample references read OrgRef2 and OrgRef3 for the two rows.
                                property.SetValue(groupRecord, $"OrgRef{exampleIndex}");
                            }
                            else if (property.Name == "GroupTypeName")
                            {
                                property.SetValue(groupRecord, $"Group Type {exampleIndex}");
                            }
                        }
                    }
                }


                // Now populate the worksheet
                var colIndex = 1;
                // This walk must mirror the header loop in GenerateImportTemplate, with the same
                // property order, the same ExcelIgnore check and one column per language for
                // translated values, or values shift under the wrong headers.
                foreach (var property in properties)
                {
                    if (property.GetCustomAttribute<ExcelIgnoreAttribute>() == null)
                    {
                        var value = property.GetValue(groupRecord);
                        if (value is TranslatedProperty translatedProp)
                        {
                            // Handle TranslatedProperty by adding individual language values
                            foreach (var lang in languages)
                            {
                                worksheet.Cell(exampleIndex, colIndex).Value = translatedProp[lang.Name];
                                colIndex++;
                            }
                        }
                        else
                        {
                            // For standard properties
                            worksheet.Cell(exampleIndex, colIndex).Value = Convert.ToString(value);
                            colIndex++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills rows 2 and 3 with sample user values in the same two steps as GenerateGroupData.
        /// Only the first group pair, GroupReference1 and GroupRole1, gets a sample; any further
        /// numbered pairs stay empty, and validation skips empty references.
        /// </summary>
        private void GenerateUserData(IXLWorksheet worksheet, PropertyInfo[] properties, List<LocalizationModel> languages)
        {
            // Declared outside the row loop but reset to 1 before each row is written, so each
            // example row starts in the first column.
            int columnIndex = 1;

            for (int exampleIndex = 2; exampleIndex <= 3; exampleIndex++)
            {
                var userRecord = new UserRecord();

                // Populate user record with TranslatedProperty values for each language
                foreach (var property in properties)
                {
                    if (property.GetCustomAttribute<ExcelIgnoreAttribute>() == null)
                    {
                        if (property.PropertyType == typeof(TranslatedProperty))
                        {
                            var translatedValue = new TranslatedProperty();

                            // Populate the translation for each language
                            foreach (var lang in languages)
                            {
                                var translatedText = $"{property.Name} {exampleIndex} ({lang.Name})";
                                translatedValue[lang.Name] = translatedText;
                            }

                            // Set the whole TranslatedProperty in the record
                            property.SetValue(userRecord, translatedValue);
                        }
                        else
                        {
                            // Handle standard properties like Email, OrgReference, etc.
                            if (property.Name == "Email")
                                property.SetValue(userRecord, $"user{exampleIndex}@example.com");
                            else if (property.Name == "OrgReference")
                                property.SetValue(userRecord, $"OrgRef{exampleIndex}");
                            else if (property.Name == "OrganisationRole")
                                property.SetValue(userRecord, $"Role {exampleIndex}");
                            else if (property.Name == "ExternalIdentifier")
                                property.SetValue(userRecord, $"ExtId{exampleIndex}");
                            else if (property.Name == "GroupReference1")
                                property.SetValue(userRecord, $"GroupRef{exampleIndex}");
                            else if (property.Name == "GroupRole1")
                                property.SetValue(userRecord, $"Group Role {exampleIndex}");
                        }
                    }
                }

                // Now populate the worksheet
                columnIndex = 1;
                foreach (var property in properties)
                {
                    if (property.GetCustomAttribute<ExcelIgnoreAttribute>() == null)
                    {
                        var value = property.GetValue(userRecord);
                        if (value is TranslatedProperty translatedProp)
                        {
                            // Handle TranslatedProperty by adding individual language values
                            foreach (var lang in languages)
                            {
                                worksheet.Cell(exampleIndex, columnIndex).Value = translatedProp[lang.Name];
                                columnIndex++;
                            }
                        }
                        else
                        {
                            // For standard properties
                            worksheet.Cell(exampleIndex, columnIndex).Value = Convert.ToString(value);
                            columnIndex++;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
