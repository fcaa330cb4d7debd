/*
 * Contract for the statistics service: rebuilding supplier statistics, reading them, exporting
 * them as Excel, and producing Word contracts or their blank templates.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FileManagementService.Models;
using GALREVAN.AdsMng.Business.Models;
using GALREVAN.AdsMng.ExtendBusiness.Models;
using GALREVAN.AdsMng.ExtendEntities;
using GALREVAN.Framework.ApiUtils.Responses;

namespace GALREVAN.AdsMng.ExtendBusiness;

public interface IETLAdsStatisticService
{
    /// <summary>
    /// The supplier id comes between the two dates, unlike in the query models.
    /// </summary>
    Task InsertDataAdsStatistics(Guid applicationId, DateTime? fromDate, Guid? adsSupplierId, DateTime? toDate);
    Task<ResponseList<AdsContentStatisticBySupplier>> GetAllAdsStatisticBySupllier(Guid applicationId, AdsStatisticBySupplierQueryModel queryModel);
    Task<ResponseList<AdsContentStatisticBySupplier>> GetAdsStatisticMaxBySupplier(Guid applicationId, AdsStatisticBySupplierQueryModel queryModel);
    Task<MemoryStream> ExportExcelBySupplier(Guid applicationId, AdsStatisticBySupplierQueryModel queryModel);
    Task<MemoryStream> ExportExcelByMaxSupplier(Guid applicationId, AdsStatisticBySupplierQueryModel queryModel);
    Task<MemoryStream> ExportExcelAdsByTime(Guid applicationId, AdsContentQueryModel queryModel);
    Task<MemoryStream> ExportWordAdsContract(Guid applicationId, NodeQueryModel model);
    Task<MemoryStream> ExportWordAdsLiquidationContract(Guid applicationId, NodeQueryModel model);
    Task<MemoryStream> ExportTemplateAdsContract();
    Task<MemoryStream> ExportTemplateAdsLiquidationContract();
}
