/*
 * Base class for menu scene tests. The constructor refreshes a temporary copy of the sample data
 * and stores the server address in PlayerPrefs. It also clears the offline model lists and
 * registers scene 0's builder, so each test starts from the same state. A catalog server started
 * once per run serves that folder. The helpers set login prefs, write a local model into the
 * offline folder, load the menu and click buttons by name, running the host until idle after each
 * step.
 */
using System.Net;
using System.Net.Sockets;
using Examples;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene 0 built by the example's builder, against the model server's replacement, which runs in
/// this process on 127.0.0.1 and serves a fresh copy of the sample data to each test.
/// </summary>
public abstract class MenuTest : UnityTest
{
    /// <summary>
    /// One folder per process, unique by GUID; the server reads it and each test constructor
    /// refills it.
    /// </summary>
    protected static readonly string data = Path.Combine(Path.GetTempPath(), "catalog-" + Guid.NewGuid().ToString("N"));
    private static readonly Lazy<string> server = new Lazy<string>(StartServer);

    protected static string Server => server.Value;

    protected string Offline => Path.Combine(home, "Documents", "SolmeVia", "BELVAVAN");
    protected string Catalog => File.ReadAllText(Path.Combine(data, "catalog.json"));

    protected MenuTest()
    {
        string sample = AppContext.BaseDirectory;
        // Walks up parent folders from the test output folder until one holds the sample data.
        while (!Directory.Exists(Path.Combine(sample, "stubs", "CatalogServer", "data")))
            sample = Path.GetDirectoryName(sample);
        // Deleting first keeps files written by an earlier test, such as an uploaded model, out of
        // the fresh copy.
        if (Directory.Exists(data))
            Directory.Delete(data, true);
        CopyFolder(Path.Combine(sample, "stubs", "CatalogServer", "data"), data);
        PlayerPrefs.SetString("Server", server.Value);
        PlayerPrefs.Save();
        DataModule.offlineItems.Clear();
        DataModule.allOfflineItems.Clear();
        GLB.calledFromToolkit = false;
        Host.RegisterScene(0, MenuScene.Build);
    }

    private static string StartServer()
    {
        // Port 0 lets the system pick a free port; the listener is stopped at once so the server
        // can bind that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string[] args = { "--urls", url, "--data", data, "--Logging:LogLevel:Default=Warning" };
        // Runs the server assembly's entry point with these arguments on a background thread, so
        // it does not keep the process alive.
        new Thread(() => typeof(CatalogServer.Store).Assembly.EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
        using HttpClient client = new HttpClient();
        // Polls up to 100 times, 100 ms apart (about 10 s), until any HTTP response arrives; a
        // refused connection surfaces from Wait as AggregateException.
        for (int i = 0; i < 100; i++)
        {
            try
            {
                client.GetAsync(url).Wait();
                break;
            }
            catch (AggregateException)
            {
                Thread.Sleep(100);
            }
        }
        return url;
    }

    private static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string folder in Directory.GetDirectories(from))
            CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
    }

    protected static void Login(string user, string password)
    {
        PlayerPrefs.SetString("Company", "Demo");
        PlayerPrefs.SetString("User", user);
        PlayerPrefs.SetString("Password", password);
        PlayerPrefs.Save();
    }

    // A local model as the toolkit or a download leaves it: its folder, its image and menu.xml.
    protected void AddLocalModel(string name, string attributes = "")
    {
        Directory.CreateDirectory(Path.Combine(Offline, name, "data"));
        File.WriteAllText(Path.Combine(Offline, name, "data", "info.xml"), "<Info/>");
        File.WriteAllBytes(Path.Combine(Offline, name + ".png"), new Texture2D(2, 2).EncodeToPNG());
        // menu.xml is overwritten, so it lists only the model added last; attributes are inserted
        // into the Item element as given.
        File.WriteAllText(Path.Combine(Offline, "menu.xml"), "<Overview><Item Name=\"" + name + "\" Image=\"" + name
            + ".png\" URL=\"" + name + "\" company=\"Demo\" " + attributes + "/></Overview>");
    }

    protected static void StartMenu()
    {
        SceneManager.LoadScene(0);
        Host.Frame();
        ScreenInfo.Reset();
        Host.RunUntilIdle();
    }

    protected static string Shown => MenuScene.Describe();

    // Clicks a button by its object's name, as a user would, and waits for what it starts.
    protected static void Click(params string[] names)
    {
        foreach (string name in names)
        {
            // A false result fails the test and prints the menu's current description.
            Assert.True(Host.Click(GameObject.Find(name)), name + " can't be clicked:\n" + Shown);
            Host.RunUntilIdle();
        }
    }

    /// <summary>
    /// Reports whether the named object's Button accepts clicks; with no object of that name,
    /// GetComponent is called on null and throws.
    /// </summary>
    protected static bool IsOn(string tool) => GameObject.Find(tool).GetComponent<UnityEngine.UI.Button>().interactable;
}
