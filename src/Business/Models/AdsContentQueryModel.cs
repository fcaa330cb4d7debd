/*
 * Filters for listing ads contents by owner and by creation date range.
 */
using System;

namespace GALREVAN.AdsMng.Business.Models;

public class AdsContentQueryModel
{
    public bool? IsOwner { get; set; }
    public Guid? OwnerId { get; set; }
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
}
