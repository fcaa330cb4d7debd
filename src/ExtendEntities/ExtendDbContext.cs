/*
 * EF Core context exposing the ads contents and their daily per-supplier statistics as sets.
 */
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.AdsMng.ExtendEntities;

public class ExtendDbContext : DbContext
{
    public ExtendDbContext(DbContextOptions<ExtendDbContext> options) : base(options)
    {
    }

    public DbSet<AdsContent> AdsContents => Set<AdsContent>();
    public DbSet<AdsContentStatisticBySupplier> AdsContentStatisticBySuppliers => Set<AdsContentStatisticBySupplier>();
}
