/*
 * Rebuilds per-supplier daily statistics from ads contents, reads them back, exports them as Excel
 * sheets, and fills Word contract templates with one ads content's values. InsertDataAdsStatistics
 * first deletes the statistic rows in the period, then recomputes them from contents grouped by
 * supplier and calendar day, so the read and export methods only reflect contents as of the last
 * insert. Contents and Statistics both use Period, which turns optional dates into a half-open
 * range running from the start of the from day up to, but not including, the day after the to day.
 * Excel output goes through WriteExcel. Word output reads a docx from the Templates folder and
 * replaces {PropertyName} placeholders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using FileManagementService.Models;
using GALREVAN.AdsMng.Business.Models;
using GALREVAN.AdsMng.ExtendBusiness.Models;
using GALREVAN.AdsMng.ExtendEntities;
using GALREVAN.Framework.ApiUtils.Responses;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.AdsMng.ExtendBusiness;

public class ETLAdsStatisticService : IETLAdsStatisticService
{
    private readonly ExtendDbContext _dbContext;

    public ETLAdsStatisticService(ExtendDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task InsertDataAdsStatistics(Guid applicationId, DateTime? fromDate, Guid? adsSupplierId, DateTime? toDate)
    {
        // Deleting before inserting lets the same period be rebuilt without duplicate rows.
        // ExecuteDeleteAsync runs in the database at once rather than at SaveChangesAsync.
        await Statistics(applicationId, fromDate, toDate, adsSupplierId).ExecuteDeleteAsync();
        var contents = await Contents(applicationId, fromDate, toDate)
            .Where(x => adsSupplierId == null || x.AdsSupplierId == adsSupplierId)
            .ToListAsync();
        // Grouping runs in memory on the loaded list. For example, supplier contents at 10:00 and
        // 23:30 on one day, with amounts 10 and 20, give one row with TotalAdsContent 2 and
        // TotalAmount 30. The name is taken from the group's first content.
        _dbContext.AdsContentStatisticBySuppliers.AddRange(contents
            .GroupBy(x => (x.AdsSupplierId, x.CreatedDate.Date))
            .Select(group => new AdsContentStatisticBySupplier
            {
                ApplicationId = applicationId,
                AdsSupplierId = group.Key.AdsSupplierId,
                AdsSupplierName = group.First().AdsSupplierName,
                StatisticDate = group.Key.Date,
                TotalAdsContent = group.Count(),
                TotalAmount = group.Sum(x => x.Amount),
            }));
        await _dbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Rows are ordered by supplier name, then by day.
    /// </summary>
    public async Task<ResponseList<AdsContentStatisticBySupplier>> GetAllAdsStatisticBySupllier(Guid applicationId, AdsStatisticBySupplierQueryModel queryModel) => new()
    {
        Data = await Statistics(applicationId, queryModel.FromDate, queryModel.ToDate, queryModel.AdsSupplierId)
            .OrderBy(x => x.AdsSupplierName)
            .ThenBy(x => x.StatisticDate)
            .ToListAsync(),
    };

    /// <summary>
    /// Keeps one row per supplier: the day with the highest TotalAdsContent. MaxBy keeps the first
    /// row on a tie, which is the earliest day given the ordering above. Groups are never empty, so
    /// the result is never null.
    /// </summary>
    public async Task<ResponseList<AdsContentStatisticBySupplier>> GetAdsStatisticMaxBySupplier(Guid applicationId, AdsStatisticBySupplierQueryModel queryModel) => new()
    {
        Data = (await GetAllAdsStatisticBySupllier(applicationId, queryModel)).Data
            .GroupBy(x => x.AdsSupplierId)
            .Select(group => group.MaxBy(x => x.TotalAdsContent)!)
            .ToList(),
    };

    public async Task<MemoryStream> ExportExcelBySupplier(Guid applicationId, AdsStatisticBySupplierQueryModel queryModel) =>
        StatisticExcel(await GetAllAdsStatisticBySupllier(applicationId, queryModel));

    public async Task<MemoryStream> ExportExcelByMaxSupplier(Guid applicationId, AdsStatisticBySupplierQueryModel queryModel) =>
        StatisticExcel(await GetAdsStatisticMaxBySupplier(applicationId, queryModel));

    /// <summary>
    /// Only OwnerId narrows the rows besides the period. Rows come out in creation order, with a
    /// header row first.
    /// </summary>
    public async Task<MemoryStream> ExportExcelAdsByTime(Guid applicationId, AdsContentQueryModel queryModel)
    {
        var contents = await Contents(applicationId, queryModel.FromDate, queryModel.ToDate)
            .Where(x => queryModel.OwnerId == null || x.OwnerId == queryModel.OwnerId)
            .OrderBy(x => x.CreatedDate)
            .ToListAsync();
        return WriteExcel(new object[] { "Created date", "Name", "Supplier", "Amount" },
            contents.Select(x => new object?[] { x.CreatedDate, x.Name, x.AdsSupplierName, x.Amount }));
    }

    /// <summary>
    /// The template stream is read fresh on each call, then filled in place.
    /// </summary>
    public async Task<MemoryStream> ExportWordAdsContract(Guid applicationId, NodeQueryModel model) =>
        await FillTemplate(await ExportTemplateAdsContract(), applicationId, model);

    public async Task<MemoryStream> ExportWordAdsLiquidationContract(Guid applicationId, NodeQueryModel model) =>
        await FillTemplate(await ExportTemplateAdsLiquidationContract(), applicationId, model);

    public Task<MemoryStream> ExportTemplateAdsContract() =>
        ReadTemplate("mau-hop-dong-quang-cao.docx");

    public Task<MemoryStream> ExportTemplateAdsLiquidationContract() =>
        ReadTemplate("mau-thanh-ly-hop-dong-quang-cao.docx");

    /// <summary>
    /// A null fromDate gives DateTime.MinValue, and a null toDate gives DateTime.MaxValue without
    /// calling AddDays. A toDate of 2026-01-01 15:00 gives an end of 2026-01-02 00:00, so a content
    /// at 2026-01-01 23:30 is included.
    /// </summary>
    private static (DateTime, DateTime) Period(DateTime? fromDate, DateTime? toDate) =>
        (fromDate?.Date ?? DateTime.MinValue, toDate?.Date.AddDays(1) ?? DateTime.MaxValue);

    private IQueryable<AdsContent> Contents(Guid applicationId, DateTime? fromDate, DateTime? toDate)
    {
        var (from, to) = Period(fromDate, toDate);
        // The end bound is exclusive, so midnight of the day after toDate is excluded.
        return _dbContext.AdsContents.Where(x => x.ApplicationId == applicationId && x.CreatedDate >= from && x.CreatedDate < to);
    }

    private IQueryable<AdsContentStatisticBySupplier> Statistics(Guid applicationId, DateTime? fromDate, DateTime? toDate, Guid? adsSupplierId)
    {
        var (from, to) = Period(fromDate, toDate);
        // A null adsSupplierId matches every supplier.
        return _dbContext.AdsContentStatisticBySuppliers.Where(x => x.ApplicationId == applicationId
            && x.StatisticDate >= from && x.StatisticDate < to && (adsSupplierId == null || x.AdsSupplierId == adsSupplierId));
    }

    private static MemoryStream StatisticExcel(ResponseList<AdsContentStatisticBySupplier> statistics) =>
        WriteExcel(new object[] { "Supplier", "Day", "Total ads contents", "Total amount" },
            statistics.Data.Select(x => new object?[] { x.AdsSupplierName, x.StatisticDate, x.TotalAdsContent, x.TotalAmount }));

    /// <summary>
    /// Prepend puts the header in row 1, so data starts at row 2. InsertData writes each array as
    /// one row.
    /// </summary>
    private static MemoryStream WriteExcel(object[] header, IEnumerable<object?[]> rows)
    {
        using var workbook = new XLWorkbook();
        workbook.AddWorksheet().Cell(1, 1).InsertData(rows.Prepend(header));
        var stream = new MemoryStream();
        workbook.SaveAs(stream);
        return stream;
    }

    private static async Task<MemoryStream> ReadTemplate(string name)
    {
        var stream = new MemoryStream();
        // The file is resolved under the Templates folder next to the application binaries.
        stream.Write(await File.ReadAllBytesAsync(Path.Combine(AppContext.BaseDirectory, "Templates", name)));
        return stream;
    }

    private async Task<MemoryStream> FillTemplate(MemoryStream template, Guid applicationId, NodeQueryModel model)
    {
        // FirstAsync throws when no content has this id in this application, so an unknown id
        // fails the call.
        var content = await _dbContext.AdsContents.FirstAsync(x => x.Id == model.Id && x.ApplicationId == applicationId);
        // Changes are written to the template stream when the document is disposed, which is why
        // the return comes after this block.
        using (var document = WordprocessingDocument.Open(template, true))
        {
            foreach (var text in document.MainDocumentPart!.Document!.Descendants<Text>())
            {
                foreach (var property in typeof(AdsContent).GetProperties())
                {
                    // Each Text element is searched separately, so a placeholder split across runs
                    // is not replaced. For example, {Amount} becomes "10".
                    text.Text = text.Text.Replace($"{{{property.Name}}}", $"{property.GetValue(content)}");
                }
            }
        }
        return template;
    }
}
