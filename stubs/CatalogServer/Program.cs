// Stands in for the model server the client scripts in src/ talk to.
// It is a small working replacement for tests and local runs, not the real server.
// Run: dotnet run --project stubs/CatalogServer -- --urls http://127.0.0.1:5080 --data FOLDER
using CatalogServer;
using Microsoft.AspNetCore.StaticFiles;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions
{
    Args = args,
    ApplicationName = typeof(Store).Assembly.GetName().Name,
    ContentRootPath = AppContext.BaseDirectory,
});
var dataArg = builder.Configuration["data"];
if (string.IsNullOrEmpty(dataArg))
{
    throw new InvalidOperationException("Missing --data FOLDER");
}
var store = new Store(dataArg);
var contentTypes = new FileExtensionContentTypeProvider();
var app = builder.Build();

app.MapPost("/Unity/sppme.php", async (HttpRequest request, string? company, string? user) =>
{
    var (c, u) = store.Login(company, user, (await request.ReadFormAsync())["password"]);
    if (c == null || u == null)
    {
        return Store.Json(Array.Empty<object>());
    }
    var admin = u.IsAdmin ? "1" : "0";
    return Store.Json(c.Entries.Select(e => new Dictionary<string, string>(e) { ["admin"] = admin }));
});

app.MapPost("/Unity/check_credentials.php", async (HttpRequest request, string? company, string? user) =>
{
    var (c, u) = store.Login(company, user, (await request.ReadFormAsync())["password"]);
    if (c == null || u == null)
    {
        return Store.Json(Array.Empty<object>());
    }
    var record = new Dictionary<string, string>
    {
        ["Company"] = c.Name, ["User"] = u.Name, ["Password"] = u.Password, ["isAdmin"] = u.IsAdmin ? "1" : "0",
    };
    return Store.Json(new[] { record });
});

app.MapPost("/Unity/upload_file.php", async (HttpRequest request) =>
{
    if (!request.HasFormContentType)
    {
        return Results.Text("multipart form expected", statusCode: 400);
    }
    var form = await request.ReadFormAsync();
    var file = form.Files["theFile"];
    var target = Store.Inside(Path.Combine(store.Root, "company"), Path.Combine(form["CompanyFolder"].ToString(), form["FilePath"].ToString()));
    if (file == null || target == null)
    {
        return Results.Text("bad CompanyFolder, FilePath or theFile", statusCode: 400);
    }
    Directory.CreateDirectory(Path.GetDirectoryName(target)!);
    using (var output = File.Create(target))
    {
        await file.CopyToAsync(output);
    }
    return Results.Text("OK " + file.Length + " bytes");
});

app.MapGet("/Unity/publish_model.php", (string? companyName, string? modelFolder, string? modelName, string? imageName, string? userName) =>
    store.Change(companyName, userName, c =>
    {
        var path = "company/" + c.Name.ToLowerInvariant() + "/" + modelFolder;
        var entry = new Dictionary<string, string>
        {
            ["description"] = modelName ?? "", ["image"] = imageName ?? "", ["path"] = path,
            ["order_script"] = "", ["order_mail"] = "", ["canPurchase"] = "0", ["requiresMailAddresses"] = "1",
            ["server"] = "", ["company"] = c.Name, ["toolkit"] = "0", ["projectName"] = "", ["category"] = "",
            ["company_id"] = c.Id, ["node_id"] = "-1", ["parent_id"] = "-1", ["node_type"] = "flat",
        };
        c.Entries.Add(entry);
        return Results.Text("OK published " + modelName);
    }));

app.MapGet("/Unity/remove_model.php", (string? companyName, string? modelName, string? userName) =>
    store.Change(companyName, userName, c =>
    {
        var entry = c.Entries.Find(e => e.GetValueOrDefault("description") == modelName);
        if (entry == null)
        {
            return Results.Text("no such model", statusCode: 404);
        }
        c.Entries.Remove(entry);
        var folder = store.ModelDir(c, entry.GetValueOrDefault("path", ""));
        if (folder != null && Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        return Results.Text("OK removed " + modelName);
    }));

app.MapGet("/{**path}", (HttpRequest request) =>
{
    var relative = (request.Path.Value ?? "").TrimStart('/');
    var full = Store.Inside(store.Root, relative);
    if (full == null || !File.Exists(full))
    {
        return Results.NotFound();
    }
    if (!contentTypes.TryGetContentType(full, out var type))
    {
        type = "application/octet-stream";
    }
    return Results.File(full, type);
});

app.Run();
