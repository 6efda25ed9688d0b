// Part of the model server's replacement: the users and catalogue of its data folder.
using System.Text.Json;

namespace CatalogServer;

public class User
{
    public string Name { get; set; } = "";
    public string Password { get; set; } = "";
    public bool IsAdmin { get; set; }
}

public class Company
{
    public string Name { get; set; } = "";
    public string Id { get; set; } = "";
    public List<User> Users { get; set; } = new();
    // Catalogue entries as the client reads them; every value is a string.
    public List<Dictionary<string, string>> Entries { get; set; } = new();
}

public class Catalog
{
    public List<Company> Companies { get; set; } = new();
}

// Users and catalogue of one data folder, kept in catalog.json and read on every request.
public class Store
{
    static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        WriteIndented = true,
    };

    readonly object gate = new();

    public Store(string dataFolder)
    {
        Root = Path.GetFullPath(dataFolder);
        CatalogFile = Path.Combine(Root, "catalog.json");
    }

    public string Root { get; }
    public string CatalogFile { get; }

    public static IResult Json(object value) => Results.Text(JsonSerializer.Serialize(value), "application/json");

    // Full path of relative below baseFolder, or null when it does not resolve strictly below it.
    public static string? Inside(string baseFolder, string relative)
    {
        try
        {
            var root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(Path.Combine(root, relative));
            return full.StartsWith(root, StringComparison.Ordinal) && full.Length > root.Length ? full : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    // Folder of a model path "company/<company>/<folder>", or null when it points anywhere else.
    public string? ModelDir(Company company, string path)
    {
        var name = company.Name.ToLowerInvariant();
        var prefix = "company/" + name + "/";
        return path.StartsWith(prefix, StringComparison.Ordinal)
            ? Inside(Path.Combine(Root, "company", name), path.Substring(prefix.Length))
            : null;
    }

    Catalog Read() => JsonSerializer.Deserialize<Catalog>(File.ReadAllText(CatalogFile), Options) ?? new Catalog();

    static Company? Find(Catalog catalog, string? company) =>
        catalog.Companies.Find(c => string.Equals(c.Name, company, StringComparison.OrdinalIgnoreCase));

    public (Company?, User?) Login(string? company, string? user, string? password)
    {
        lock (gate)
        {
            var c = Find(Read(), company);
            var u = c?.Users.Find(u => u.Name == user && u.Password == password);
            return (c, u);
        }
    }

    // Runs change for an admin of the company and rewrites catalog.json when it succeeds; 403 otherwise.
    public IResult Change(string? company, string? adminName, Func<Company, IResult> change)
    {
        lock (gate)
        {
            var catalog = Read();
            var c = Find(catalog, company);
            if (c == null || !c.Users.Exists(u => u.Name == adminName && u.IsAdmin))
            {
                return Results.Text("not an admin of this company", statusCode: 403);
            }
            var result = change(c);
            if (result is IStatusCodeHttpResult status && (status.StatusCode ?? 200) < 300)
            {
                File.WriteAllText(CatalogFile, JsonSerializer.Serialize(catalog, Options));
            }
            return result;
        }
    }
}
