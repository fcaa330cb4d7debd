/*
 * Filters for supplier statistics: a date range and an optional supplier.
 */
using System;

namespace GALREVAN.AdsMng.ExtendBusiness.Models;

public class AdsStatisticBySupplierQueryModel
{
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    public Guid? AdsSupplierId { get; set; }
}
