// Stand-in (no registry serves it): GALREVAN.Framework.ApiUtils responses.
using System.Collections.Generic;

namespace GALREVAN.Framework.ApiUtils.Responses;

public class ResponseObject<T>
{
    public T? Data { get; set; }
    public string? Message { get; set; }
}

public class ResponseList<T>
{
    public List<T> Data { get; set; } = new();
    public int TotalCount => Data.Count;
}
