/*
 * Spreadsheet jobs over import records, each for one tenant: build a template, validate rows read
 * from a stream, store records and export stored ones, with workbooks passed as byte arrays.
 */
using Administration.Data.Models.DTO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Administration.Data.Contracts
{
    public interface IImportExportService
    {
        Task<byte[]> GenerateImportTemplate<T>(string tenantId) where T : IImportRecord, new();

        Task<List<ValidationResult<T>>> ValidateImportRecordsFromStream<T>(Stream stream, string tenantId) where T : IImportRecord, new();

        Task<ImportReturnResult> ImportRecords<T>(List<T> importObjects, string tenantId) where T : IImportRecord;

        Task<byte[]> ExportRecords<T>(Guid tenantId) where T : IImportRecord, new();
    }
}
