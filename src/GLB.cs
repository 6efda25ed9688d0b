/*
 * Holds application-wide static state shared across scenes: login and model settings, run flags,
 * render mode and command-line options. PlayerPrefs persists the login data and supplies the model
 * data. Small file, path, URL and byte-order-mark helpers sit alongside. LoginData and ModelData
 * keep their field defaults until SaveLoginData or LoadModelData overwrites them.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;

public class LoginData
{
    public string server = GLB.BASE_SERVER;
    public string company = "BRIREREL";
    public string user = "admin";
    public string password = "YOUR_PASSWORD";
    public LoginData()
    {
    }
}

public class ModelData
{
    public string server = GLB.BASE_SERVER;

    public string company = "Demo";
    public string user = "Demo";
    public string modelName = string.Empty;
    public string order_script = string.Empty;
    public string order_mail = string.Empty;
    public string sender_mail = string.Empty;
    public bool requiresMailAddresses = true;

    public ModelData()
    {
    }

    /// <summary>
    /// Flattens every field into one comma-separated line, such as for logging.
    /// </summary>
    public override string ToString()
    {
        return "server=" + server + ", company=" + company + ", user=" + user + ", modelName=" + modelName
            + ", order_script=" + order_script + ", order_mail=" + order_mail + ", sender_mail=" + sender_mail 
            + ", requiresMailAddresses=" + requiresMailAddresses;
    }
}

public static class GLB
{
    // Types
    public enum BELVAVAN_RenderMode
    {
        MatCap , Legacy ,PBR
    }
    public const string BASE_SERVER = "http://www.solmevia.com";

	public static bool IsRemoteServer()
	{
		// True when the server stored under the "Server" preference differs from BASE_SERVER; with
		// nothing stored it is false.
		return (GetLoginServer() != BASE_SERVER);
	}

	// -toolkit: started by the toolkit (allows Upload); -filter NAME: lists only that project's
	// local models.
	public static void CheckCmdLine()
	{
        // A trailing "-filter" with no value is ignored; when "-filter" repeats, the last value
        // wins.
        string[] args = Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "-toolkit")
                calledFromToolkit = true;
            else if (args[i] == "-filter" && i + 1 < args.Length)
                filter = args[i + 1];
        }
    }

    public static BELVAVAN_RenderMode renderMode = BELVAVAN_RenderMode.PBR;

    public static string GetBaseServer()
    {
        return BASE_SERVER;
    }

	public static string GetLoginServer()
	{
		// Falls back to BASE_SERVER when no server has been saved.
		return PlayerPrefs.GetString("Server",BASE_SERVER);
	}

	public static float listSize;

	public static bool buildingModel = false;
	public static bool markerFound = false;

	public static string belvavan_guid = "E0BA5D37-EB4D-46A4-AF3E-2BEC93E94103";
	public static bool supportsMenu = true;

	public static bool calledFromToolkit = false;

	/// <summary>
	/// DownloadManagerEx sets this after its first cache clear, so later instances in the same run
	/// skip clearing.
	/// </summary>
	public static bool cachedCleared = false;

	public static LoginData loginData = new LoginData();
    public static ModelData modelData = new ModelData();

	public static bool singleModel = false;

    public static string filter = string.Empty;

    #region Not used
	public static void LoadLoginData()
	{
	}
    #endregion

    /// <summary>
    /// Saves the arguments under the keys Company, User, Password and Server and writes the
    /// preferences to disk, then reads them back into loginData. Since the keys were just set, the
    /// fallbacks don't apply, and loginData matches the arguments.
    /// </summary>
    public static void SaveLoginData(string catalog, string user, string password, string server)
	{
		PlayerPrefs.SetString("Company", catalog);
		PlayerPrefs.SetString("User", user);
		PlayerPrefs.SetString("Password", password);
		PlayerPrefs.SetString("Server", server);
		PlayerPrefs.Save();

		loginData.company = PlayerPrefs.GetString("Company", "Demo");
		loginData.user = PlayerPrefs.GetString("User", "Demo");
		loginData.password = PlayerPrefs.GetString("Password", "demo");
		loginData.server = PlayerPrefs.GetString("Server", server);
    }

	/// <summary>
	/// Reads the Model-prefixed keys into modelData, and missing keys give empty strings instead of
	/// the Demo defaults. requiresMailAddresses is true only when the stored int is 1, so a missing
	/// key makes it false.
	/// </summary>
	public static void LoadModelData()
	{
        modelData.server = PlayerPrefs.GetString("ModelServer", string.Empty);

		modelData.company = PlayerPrefs.GetString("ModelCompany", string.Empty);
		modelData.modelName = PlayerPrefs.GetString("ModelName", string.Empty);
		modelData.order_script = PlayerPrefs.GetString("ModelOrderScript", string.Empty);
		modelData.order_mail = PlayerPrefs.GetString("ModelOrderMail", string.Empty);
		modelData.requiresMailAddresses = (PlayerPrefs.GetInt("ModelAdressesRequired", 0) == 1);
		modelData.sender_mail = PlayerPrefs.GetString("ModelSenderMail", string.Empty);
		modelData.user = PlayerPrefs.GetString("ModelUser", string.Empty);
	}

	#region TBR
	public static void SaveModelData()
	{
    }
#endregion

    /// <summary>
    /// Creates the parent folder first when the path has one; a bare file name skips that step.
    /// Write failures surface as exceptions from File.WriteAllBytes.
    /// </summary>
    public static bool WriteAllBytes(string fileName, byte[] data)
    {
        string path = Path.GetDirectoryName(fileName);
        if (!string.IsNullOrEmpty(path)) Directory.CreateDirectory(path);
        File.WriteAllBytes(fileName,data);
        return true;
    }

    public static byte[] ReadAllBytes(string fileName)
    {
        return File.ReadAllBytes(fileName);
    }

#region TBR
    public static void ReadAllLines()
    {
    }

    public static void ReadAllText()
    {
    }

    public static void WriteAllText()
    {
    }
#endregion

    /// <summary>
    /// Joins two parts with exactly one slash, in the same way as DownloadManagerEx.CombinePath.
    /// </summary>
    public static string CombinePath(string prefix, string postfix)
    {
        if (!prefix.EndsWith("/")) prefix += "/";
        postfix = postfix.Trim('/');
        return prefix + postfix;
    }

    /// <summary>
    /// Checks for the UTF-8 byte order mark EF BB BF at the start; arrays shorter than three bytes
    /// give false.
    /// </summary>
    public static bool ContainsBOM(byte[] data)
    {
        bool result = false;
        if (data.Length >= 3)
        {
            if ((data[0] == 0xEF) && (data[1] == 0xBB) && (data[2] == 0xBF))
            {
                result = true;
            }
        }
        return result;
    }


    public static string EscapeURL(string url)
    {
        url = WWW.EscapeURL(url);
        url = url.Replace("+", "%20");
        return url;
    }

    public static string UnEscapeURL(string url)
    {
        url = WWW.UnEscapeURL(url);
        url = url.Replace("+", " ");
        return url;
    }


}
