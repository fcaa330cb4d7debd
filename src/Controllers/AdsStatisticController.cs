/*
 * Exposes HTTP endpoints for ad statistics: inserting statistics for a supplier and date range,
 * listing statistics by supplier and the maximum per supplier, and exporting Excel reports and
 * Word contract documents. Each endpoint passes its request body to the injected
 * IETLAdsStatisticService. Most of them run inside the base class's ExecuteFunction, whose
 * callback receives the current user and an optional application id. Export endpoints copy the
 * stream the service returns into a byte array and send it as a download with a fixed file name.
 * The two template endpoints skip ExecuteFunction and call the service with no user or application
 * context.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using GALREVAN.AdsMng.ExtendBusiness;
using GALREVAN.AdsMng.ExtendBusiness.Models;
using GALREVAN.AdsMng.ExtendEntities;
using GALREVAN.Framework.ApiUtils.Controllers;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;

namespace GALREVAN.AdsMng.ExtendAPIs.Controllers;

/// <summary>
/// Both routes lead to the same actions, so each endpoint answers with and without the api/ prefix,
/// e.g. v1.0/ads-statistics/by-supplier and api/v1.0/ads-statistics/by-supplier.
/// </summary>
[ApiVersion("1.0")]
[Route("v{api-version:apiVersion}/ads-statistics")]
[Route("api/v{api-version:apiVersion}/ads-statistics")]
[ApiController]
public class AdsStatisticController : ApiControllerBase
{
    private readonly IETLAdsStatisticService _eTLAdsStatisticService;
    /// <summary>
    /// The request helper and logger are only passed on to the base class; this class keeps just
    /// the statistics service.
    /// </summary>
    public AdsStatisticController(IETLAdsStatisticService eTLAdsStatisticService, IHttpRequestHelper httpRequestHelper, ILogger<ApiControllerBase> logger) : base(httpRequestHelper, logger)
    {
        _eTLAdsStatisticService = eTLAdsStatisticService;
    }

    /// <summary>
    /// Uses PUT despite the insert path, and returns true once the service call finishes without
    /// throwing, so the response carries no count of inserted rows.
    /// </summary>
    [HttpPut("by-supplier/insert")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> InsertDataAdsStatisticBySupplier([FromBody] AdsStatisticBySupplierQueryModel queryModel)
    {
        return await ExecuteFunction(async (user, applicationId) =>
        {
            // The service takes the from date first, then the supplier id, then the to date.
            // applicationId!.Value needs an application id to be present, and this endpoint has no
            // fallback to the user's own id, unlike the by-time and Word endpoints.
            await _eTLAdsStatisticService.InsertDataAdsStatistics(applicationId!.Value, queryModel.FromDate, queryModel.AdsSupplierId, queryModel.ToDate);
            return true;
        });
    }

    [HttpPost("by-supplier")]
    [ProducesResponseType(typeof(ResponseObject<ResponseList<AdsContentStatisticBySupplier>>), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetAllAdsStatisticBySupplier([FromBody] AdsStatisticBySupplierQueryModel queryModel)
    {
        return await ExecuteFunction(async (user, applicationId) =>
        {
            var data = await _eTLAdsStatisticService.GetAllAdsStatisticBySupllier(applicationId!.Value, queryModel);
            return data;
        });
    }

    [HttpPost("by-supplier/export-file")]
    public async Task<IActionResult> ExportExcelAdsStatisticBySupplier([FromBody] AdsStatisticBySupplierQueryModel queryModel)
    {
        return await ExecuteFunction(async (user, applicationId) =>
        {
            var stream = await _eTLAdsStatisticService.ExportExcelBySupplier(applicationId!.Value, queryModel);

            var fileName = "ExportTemplateStatisticAds.xlsx";
            // Lets browser scripts on another origin read Content-Disposition, which File fills
            // from fileName, so a client can pick up the download name.
            Response.Headers.Add("Access-Control-Expose-Headers", "Content-Disposition");

            // The whole stream is copied into a byte array, so the report is held in memory in
            // full before it is sent.
            return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
        });
    }

    /// <summary>
    /// Takes the same request model as by-supplier and differs only in the service method it calls.
    /// </summary>
    [HttpPost("max-by-supplier")]
    [ProducesResponseType(typeof(ResponseObject<ResponseList<AdsContentStatisticBySupplier>>), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetAdsStatisticMaxBySupplier([FromBody] AdsStatisticBySupplierQueryModel queryModel)
    {
        return await ExecuteFunction(async (user, applicationId) =>
        {
            var data = await _eTLAdsStatisticService.GetAdsStatisticMaxBySupplier(applicationId!.Value, queryModel);

            return data;
        });
    }

    [HttpPost("max-by-supplier/export-file")]
    public async Task<IActionResult> ExportExcelAdsStatisticMaxBySupplier([FromBody] AdsStatisticBySupplierQueryModel queryModel)
    {
        return await ExecuteFunction(async (user, applicationId) =>
        {
            var stream = await _eTLAdsStatisticService.ExportExcelByMaxSupplier(applicationId!.Value, queryModel);

            var fileName = "ExportTemplateStatisticMaxAds.xlsx";
            Response.Headers.Add("Access-Control-Expose-Headers", "Content-Disposition");

            return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
        });
    }

    [HttpPost("by-time/export-file")]
    public async Task<IActionResult> ExportExcelAdsByTime([FromBody] GALREVAN.AdsMng.Business.Models.AdsContentQueryModel filterObject)
    {
        return await ExecuteFunction(async (user, appId) =>
        {
            // An application id given with the request takes precedence, and otherwise the
            // caller's own ApplicationId is used.
            var applicationId = appId ?? user.ApplicationId;

            // The is true pattern also copes with a nullable flag: null and false leave OwnerId as
            // the client sent it, while true replaces it with the caller's UserId.
            if (filterObject.IsOwner is true)
            {
                filterObject.OwnerId = user.UserId;
            }
            var stream = await _eTLAdsStatisticService.ExportExcelAdsByTime(applicationId!, filterObject);

            var fileName = "ExportTemplateReportByTimeAds.xlsx";
            Response.Headers.Add("Access-Control-Expose-Headers", "Content-Disposition");

            return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
        });
    }

    [HttpPost("contract-docx/export-file")]
    public async Task<IActionResult> ExportWordAdsContract([FromBody] FileManagementService.Models.NodeQueryModel model)
    {
        return await ExecuteFunction(async (actor, applicationId) =>
        {
            var appId = applicationId ?? actor.ApplicationId;
            var stream = await _eTLAdsStatisticService.ExportWordAdsContract(appId!, model);

            // The stream is closed before its bytes are copied out with ToArray, and the copy
            // becomes the .docx response body.
            stream.Close();

            var fileName = "hop-dong-quang-cao.docx";
            return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.wordprocessingml.document", fileName);

        });
    }

    [HttpPost("liquidation-contract-docx/export-file")]
    public async Task<IActionResult> ExportWordAdsLiquidationContract([FromBody] FileManagementService.Models.NodeQueryModel model)
    {
        return await ExecuteFunction(async (actor, applicationId) =>
        {
            var appId = applicationId ?? actor.ApplicationId;
            var stream = await _eTLAdsStatisticService.ExportWordAdsLiquidationContract(appId!, model);

            // Same order as the contract export: close the stream, then copy its bytes into the
            // response.
            stream.Close();

            var fileName = "thanh-ly-hop-dong-quang-cao.docx";
            return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.wordprocessingml.document", fileName);

        });
    }

    /// <returns><see cref="Task"/></returns>
    [HttpPost("contract-template/export-file")]
    public async Task<IActionResult> ExportTemplateAdsContract()
    {
        // Called directly rather than through ExecuteFunction, so no user or application id is
        // resolved and the service gets no arguments.
        var stream = await _eTLAdsStatisticService.ExportTemplateAdsContract();

        stream.Close();

        var fileName = "mau-hop-dong-quang-cao.docx";
        return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.wordprocessingml.document", fileName);
    }

    /// <returns><see cref="Task"/></returns>
    [HttpPost("liquidation-contract-template/export-file")]
    public async Task<IActionResult> ExportTemplateAdsLiquidationContract()
    {
        // Like the contract template, this runs outside ExecuteFunction and passes no caller
        // context to the service.
        var stream = await _eTLAdsStatisticService.ExportTemplateAdsLiquidationContract();

        stream.Close();

        var fileName = "mau-thanh-ly-hop-dong-quang-cao.docx";
        return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.wordprocessingml.document", fileName);
    }
}
