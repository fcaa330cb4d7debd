/*
 * Ads content row: its application, optional owner, supplier, amount and creation time, from which
 * daily statistics are computed.
 */
using System;

namespace GALREVAN.AdsMng.ExtendEntities;

public class AdsContent
{
    public Guid Id { get; set; }
    public Guid ApplicationId { get; set; }
    public Guid? OwnerId { get; set; }
    public Guid AdsSupplierId { get; set; }
    public string? AdsSupplierName { get; set; }
    public string? Name { get; set; }
    public double Amount { get; set; }
    public DateTime CreatedDate { get; set; }
}
