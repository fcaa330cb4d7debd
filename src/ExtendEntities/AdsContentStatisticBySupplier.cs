/*
 * One precomputed row per application, supplier and day, counting that day's contents and summing
 * their amounts.
 */
using System;

namespace GALREVAN.AdsMng.ExtendEntities;

public class AdsContentStatisticBySupplier
{
    public Guid Id { get; set; }
    public Guid ApplicationId { get; set; }
    public Guid AdsSupplierId { get; set; }
    public string? AdsSupplierName { get; set; }
    public DateTime StatisticDate { get; set; }
    public int TotalAdsContent { get; set; }
    public double TotalAmount { get; set; }
}
