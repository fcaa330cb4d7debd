// Stand-in (no registry serves it): GALREVAN.Framework.ApiUtils controller base.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;

namespace GALREVAN.Framework.ApiUtils.Controllers;

public abstract class ApiControllerBase : ControllerBase
{
    private readonly IHttpRequestHelper _httpRequestHelper;
    private readonly ILogger<ApiControllerBase> _logger;

    protected ApiControllerBase(IHttpRequestHelper httpRequestHelper, ILogger<ApiControllerBase> logger)
    {
        _httpRequestHelper = httpRequestHelper;
        _logger = logger;
    }

    protected async Task<IActionResult> ExecuteFunction<T>(Func<RequestUser, Guid?, Task<T>> func)
    {
        try
        {
            var result = await func(_httpRequestHelper.GetUser(Request), _httpRequestHelper.GetApplicationId(Request));
            return result as IActionResult ?? Ok(new ResponseObject<T> { Data = result });
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Request failed");
            return BadRequest(new ResponseObject<T> { Message = exception.Message });
        }
    }
}
