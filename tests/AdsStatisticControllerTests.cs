/*
 * Integration tests that drive the ads-statistics endpoints through WebApplicationFactory, sending
 * application and user ids as headers. The constructor seeds four contents under a fresh
 * application id and runs the insert once. Supplier A gets 2026-01-01 with 2 contents totalling
 * 30, and 2026-01-02 with 1 content of 5. Supplier B gets 2026-01-02 with 1 content of 7. Call,
 * Data and File wrap requests under v1/ads-statistics.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using GALREVAN.AdsMng.ExtendEntities;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace GALREVAN.AdsMng.ExtendAPIs.Tests;

public class AdsStatisticControllerTests : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// xUnit creates a new instance per test, so each test filters by its own application id even
    /// though the factory and database are shared.
    /// </summary>
    private readonly Guid _applicationId = Guid.NewGuid();
    private readonly Guid _supplierId = Guid.NewGuid();
    private readonly Guid _userId = Guid.NewGuid();
    private readonly AdsContent _content;
    private readonly HttpClient _client;

    public AdsStatisticControllerTests(WebApplicationFactory<Program> factory)
    {
        _client = factory.CreateClient();
        _client.DefaultRequestHeaders.Add("X-Application-Id", $"{_applicationId}");
        _client.DefaultRequestHeaders.Add("X-User-Id", $"{_userId}");
        using var scope = factory.Services.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<ExtendDbContext>();
        // Only the first content is owned by the calling user. B's contents get Guid.Empty as
        // their supplier id.
        dbContext.AdsContents.AddRange(_content = Content("A", "2026-01-01 10:00", 10, _userId), Content("A", "2026-01-01 23:30", 20),
            Content("A", "2026-01-02 09:00", 5), Content("B", "2026-01-02 23:59", 7));
        dbContext.SaveChanges();
        // The constructor cannot await, so it blocks until the statistics are built.
        Call("by-supplier/insert", "{}", "PUT").Wait();
    }

    [Fact]
    public async Task InsertAndBySupplier_NeedApplicationId_LoadOnce_FilterByWholeDaysAndSupplier()
    {
        // A second insert must still leave one row for the day, because the old rows are deleted
        // first.
        Assert.Equal(200, (int)(await Call("by-supplier/insert", "{}", "PUT")).StatusCode);
        // A toDate of 2026-01-01 ends the range at midnight of 2026-01-02, so only A's first day
        // remains, with 10 + 20 = 30.
        var rows = (await Data("by-supplier", $$"""{"toDate":"2026-01-01","adsSupplierId":"{{_supplierId}}"}""")).GetProperty("data");
        Assert.Equal(1, rows.GetArrayLength());
        Assert.Equal(30, rows[0].GetProperty("totalAmount").GetDouble());
        _client.DefaultRequestHeaders.Remove("X-Application-Id");
        // Without the application header, the insert is expected to answer 400.
        Assert.Equal(400, (int)(await Call("by-supplier/insert", "{}", "PUT")).StatusCode);
    }

    [Fact]
    public async Task MaxBySupplier_GivesEachSuppliersBusiestDay()
    {
        // Supplier A sorts first, and its busiest day has two contents.
        Assert.Equal(2, (await Data("max-by-supplier", "{}")).GetProperty("data")[0].GetProperty("totalAdsContent").GetInt32());
    }

    [Theory]
    [InlineData("by-supplier", """{"fromDate":"2026-01-02"}""", 3, 5)]
    [InlineData("max-by-supplier", "{}", 3, 30)]
    [InlineData("by-time", """{"isOwner":true}""", 2, 10)]
    public async Task ExcelExport_WritesTheRows(string path, string body, int lastRow, double amount)
    {
        var sheet = new XLWorkbook(await File(path, body)).Worksheet(1);
        Assert.Equal(lastRow, sheet.LastRowUsed().RowNumber());
        Assert.Equal(amount, sheet.Cell(2, 4).GetDouble());
    }

    [Theory]
    [InlineData("contract-docx", "^HỢP.*: 10")]
    [InlineData("liquidation-contract-docx", "^BIÊN.*: A")]
    [InlineData("contract-template", "^HỢP.*{Name}")]
    [InlineData("liquidation-contract-template", "^BIÊN.*{Name}")]
    public async Task WordExport_GivesTheDocument(string path, string pattern)
    {
        using var document = WordprocessingDocument.Open(await File(path, $$"""{"id":"{{_content.Id}}"}"""), false);
        Assert.Matches(pattern, document.MainDocumentPart.Document.Body.InnerText);
    }

    [Fact]
    public async Task UnknownAdsContent_AnswersBadRequest()
    {
        // A random id matches no content, so filling the template fails and a 400 is expected.
        Assert.Equal(400, (int)(await Call("contract-docx/export-file", $$"""{"id":"{{Guid.NewGuid()}}"}""")).StatusCode);
    }

    /// <summary>
    /// The supplier name "A" maps to _supplierId, and any other name maps to Guid.Empty.
    /// </summary>
    private AdsContent Content(string supplier, string createdDate, double amount, Guid? ownerId = null) =>
        new() { ApplicationId = _applicationId, OwnerId = ownerId, AdsSupplierName = supplier,
            AdsSupplierId = supplier == "A" ? _supplierId : Guid.Empty, Amount = amount, CreatedDate = DateTime.Parse(createdDate) };

    private Task<HttpResponseMessage> Call(string path, string body, string method = "POST") =>
        _client.SendAsync(new(new(method), $"v1/ads-statistics/{path}") { Content = new StringContent(body, null, "application/json") });

    /// <summary>
    /// Returns the outer "data" property. List endpoints nest their rows under a second "data"
    /// inside it.
    /// </summary>
    private async Task<JsonElement> Data(string path, string body) =>
        (await (await Call(path, body)).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("data");

    /// <summary>
    /// Export endpoints live under "{path}/export-file" and return the file body.
    /// </summary>
    private async Task<System.IO.Stream> File(string path, string body) =>
        await (await Call($"{path}/export-file", body)).Content.ReadAsStreamAsync();
}
