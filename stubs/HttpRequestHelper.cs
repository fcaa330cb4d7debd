// Stand-in (no registry serves it): GALREVAN.Framework.ApiUtils sign-in, read from headers.
using System;
using Microsoft.AspNetCore.Http;

namespace GALREVAN.Framework.ApiUtils.Utils;

public class RequestUser
{
    public Guid UserId { get; set; }
    public Guid ApplicationId { get; set; }
}

public interface IHttpRequestHelper
{
    Guid? GetApplicationId(HttpRequest request);
    RequestUser GetUser(HttpRequest request);
}

public class HttpRequestHelper : IHttpRequestHelper
{
    public Guid? GetApplicationId(HttpRequest request) => Header(request, "X-Application-Id");

    public RequestUser GetUser(HttpRequest request) => new()
    {
        UserId = Header(request, "X-User-Id") ?? Guid.Empty,
        ApplicationId = Header(request, "X-User-Application-Id") ?? Guid.Empty,
    };

    private static Guid? Header(HttpRequest request, string name) => Guid.TryParse(request.Headers[name], out var id) ? id : null;
}
