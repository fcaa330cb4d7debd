/*
 * Registers controllers, API versioning, the SQLite-backed ExtendDbContext and the statistics and
 * request-helper services, then makes sure the database exists and builds the request pipeline.
 */
namespace GALREVAN.AdsMng.ExtendAPIs;

using GALREVAN.AdsMng.ExtendBusiness;
using GALREVAN.AdsMng.ExtendEntities;
using GALREVAN.Framework.ApiUtils.Utils;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HttpsPolicy;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

public class Startup
{
    public IConfiguration Configuration { get; }

    public Startup(IConfiguration configuration)
    {
        Configuration = configuration;
    }

    public void ConfigureServices(IServiceCollection services)
    {
        services.AddControllers();
        services.AddApiVersioning();
        // Reads the connection string named AdsMng, and the context is scoped, with one instance
        // per request.
        services.AddDbContext<ExtendDbContext>(options => options.UseSqlite(Configuration.GetConnectionString("AdsMng")));
        services.AddScoped<IETLAdsStatisticService, ETLAdsStatisticService>();
        services.AddScoped<IHttpRequestHelper, HttpRequestHelper>();
    }

    public void Configure(IApplicationBuilder app, IWebHostEnvironment env, ExtendDbContext dbContext)
    {
        // Creates the database and schema from the model if they are absent, and applies no
        // migrations, so an existing database is left as it is when the model changes.
        dbContext.Database.EnsureCreated();

        if (env.IsDevelopment())
        {
            app.UseDeveloperExceptionPage();
        }

        app.UseHttpsRedirection();

        app.UseRouting();

        // Must sit between UseRouting and UseEndpoints so that authorization sees the matched
        // endpoint.
        app.UseAuthorization();

        app.UseEndpoints(endpoints =>
        {
            endpoints.MapControllers();
        });
    }
}
