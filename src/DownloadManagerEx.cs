/*
 * Queues downloads and uploads and runs them one at a time through a shared WWW, keeping a
 * size-limited disk cache of downloaded files. Callers enqueue with DownloadFile or UploadFile,
 * naming a callback object and method. When nothing is in flight, Update starts a coroutine for
 * the head of a queue, downloads before uploads. It then polls the request each frame; once the
 * request is done, it sends a WebData to the callback through SendMessage and removes the head.
 * Successful .png, .jpg and .4tgz downloads are written to a cache folder under the user's
 * Personal folder. Later requests for them are served through a file URL or, with directFile, read
 * straight from disk.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine.UI;

/// <summary>
/// Cache bookkeeping entry holding a file name relative to the cache folder and its size in bytes,
/// so totalBytesInCache can be reduced when the file is deleted.
/// </summary>
public class CachedFile
{
    public string name;
    public long size;
    public CachedFile(string fileName, long fileSize)
    {
        name = fileName;
        size = fileSize;
    }
}

/// <summary>
/// One queued download; a non-null form makes the request a POST, and useCache lets an existing
/// cached copy replace the remote request.
/// </summary>
public class DownloadInfoEx
{
    public string fileName;
    public GameObject callbackGameObject;
    public string method;
    public WWWForm form;
    public bool useCache = true;

    public DownloadInfoEx(GameObject callbackGameObject, string method, string fileName, bool useCache)
    {
        this.fileName = fileName;
        this.useCache = useCache;
        this.callbackGameObject = callbackGameObject;
        this.method = method;
        this.form = null;
    }

    /// <summary>
    /// The form overload of DownloadFile passes useCache false, so its POST requests are not
    /// answered from the cache.
    /// </summary>
    public DownloadInfoEx(GameObject callbackGameObject, string method, string fileName, bool useCache, WWWForm form)
    {
        this.fileName = fileName;
        this.useCache = useCache;
        this.callbackGameObject = callbackGameObject;
        this.method = method;
        this.form = form;
    }
}

public class UploadInfoEx
{
    public GameObject callbackGameObject;
    public string method;
    public string companyFolder;
    public string srcFile;
    public string dstFile;

    /// <summary>
    /// company is lower-cased here, so a null company throws before anything is queued.
    /// </summary>
    public UploadInfoEx(GameObject callbackGameObject, string method, string company, string srcFile, string dstFile)
    {
        this.callbackGameObject = callbackGameObject;
        this.method = method;
        this.companyFolder = company.ToLower();
        this.srcFile = srcFile;
        this.dstFile = dstFile;
    }
}

public class DownloadManagerEx : MonoBehaviour
{

    public bool clearCacheOnStart = true;
    public GameObject spinner;
    public float spinnerDelay = 0.5f;
    public bool directFile = false;
    public Image total;
    public Image actual;
    public GameObject messageReceiver;

    /// <summary>
    /// 500 × 1024 × 1024 bytes; ClearCachedFiles trims the cache to this size.
    /// </summary>
    private static long MAX_BYTES = 524288000;

    private List<DownloadInfoEx> filesToDownload = new List<DownloadInfoEx>();
    private List<UploadInfoEx> filesToUpload = new List<UploadInfoEx>();
    private List<CachedFile> cachedFiles = new List<CachedFile>();
    /// <summary>
    /// Update starts a transfer only when both flags are false, so only one request uses web at a
    /// time.
    /// </summary>
    private bool isDownloading = false;
    private bool isUploading = false;
    private WWW web;

    private const string SERVER_PATH = "";

    private long totalBytesInCache = 0;
    private string cacheFolder;

    /// <summary>
    /// Counts finished transfers, successful or failed; only StopDownload resets it.
    /// </summary>
    private int currentNumber = 0;

    public void Awake()
    {
        cacheFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        // Backslashes become forward slashes so that CombinePath, which checks only for '/', joins
        // parts cleanly.
        cacheFolder = cacheFolder.Replace("\\", "/");
        cacheFolder = CombinePath(cacheFolder, "cache");
        Directory.CreateDirectory(cacheFolder);
        // Existing files are indexed before clearing, because ClearCache deletes only what
        // cachedFiles lists. GLB.cachedCleared limits the clearing to once per run, even when the
        // manager is created again.
        GetCachedFiles();
        if (clearCacheOnStart && !GLB.cachedCleared)
        {
            ClearCache();
            GLB.cachedCleared = true;
        }
    }

    /// <summary>
    /// Downloads the file.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="method">Method.</param>
    /// <param name="fileName">File name.</param>
    public void DownloadFile(GameObject sender, string method, string fileName, bool useCache = true)
    {
        // Prefixing string.Empty turns a null fileName into an empty string. The spinner is shown
        // and the canvases are updated at once, before the request begins in a later Update.
        DownloadInfoEx info = new DownloadInfoEx(sender, method, string.Empty + fileName, useCache);
        filesToDownload.Add(info);
        // Spinner
        if (spinner)
        {
            spinner.SetActive(true);
            Canvas.ForceUpdateCanvases();
        }
    }

    public void DownloadFile(GameObject sender, string method, string fileName, WWWForm form)
    {
        DownloadInfoEx info = new DownloadInfoEx(sender, method, string.Empty + fileName, false,form);
        filesToDownload.Add(info);
        // Spinner
        if (spinner)
        {
            spinner.SetActive(true);
            Canvas.ForceUpdateCanvases();
        }
    }

    /// <summary>
    /// Uploads the file.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="method">Method.</param>
    /// <param name="company">Company.</param>
    /// <param name="srcFile">Source file.</param>
    /// <param name="dstFile">Destination file.</param>
    public void UploadFile(GameObject sender, string method,string company, string srcFile, string dstFile)
    {
        UploadInfoEx info = new UploadInfoEx(sender, method, company, srcFile, dstFile);
        filesToUpload.Add(info);
        // Spinner
        if (spinner)
        {
            spinner.SetActive(true);
            Canvas.ForceUpdateCanvases();
        }
    }

    /// <summary>
    /// Both flags are cleared first so Update stops polling the disposed request, and both queues
    /// are dropped. After the delay, HideSpinner finds the download queue empty unless new work
    /// arrives in the meantime.
    /// </summary>
    public void StopDownload()
    {
        isDownloading = false;
        isUploading = false;
        if (web != null)
        {
            web.Dispose();
        }
        filesToDownload.Clear();
        filesToUpload.Clear();
        Invoke("HideSpinner", spinnerDelay);
        ResetProgress();
        currentNumber = 0;
    }

    /// <summary>
    /// Download files in the queue
    /// </summary>
    /// <returns>The download.</returns>
    IEnumerator InternalDownload()
    {
        // Handles only the head of the download queue, which must be non-empty. The cache lookup
        // uses the decoded last segment of the URL. StartCoroutine runs this up to its first yield
        // at once, so web is assigned before Update next checks it.
        bool stopped = false;
        // Spinner
        if (spinner)
        {
            spinner.SetActive(true);
            Canvas.ForceUpdateCanvases();
        }

        isDownloading = true;

        string fn = CombinePath(cacheFolder, GetFileName(filesToDownload[0].fileName));
        if (File.Exists(fn) && filesToDownload[0].useCache)
        {
            // With directFile, the cached bytes go to the callback immediately, with the local
            // path as url. The head is removed and isDownloading cleared, so no WWW request is
            // made for it.
            if (directFile)
            {
                byte[] data = File.ReadAllBytes(fn);
				filesToDownload[0].callbackGameObject.SendMessage(filesToDownload[0].method, new WebData(fn,data), SendMessageOptions.DontRequireReceiver);
				filesToDownload.RemoveAt(0);
                isDownloading = false;
                if (filesToDownload.Count == 0)
                {
                    Invoke("HideSpinner", spinnerDelay);
                }
                stopped = true;
            }
            // On iOS, spaces in the local path are escaped before the file URL is formed; other
            // platforms keep them.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                fn = fn.Replace(" ", "%20");
            }
            fn = "file:///" + fn;
        }
        else
        {
            // Without a usable cached copy, the original URL is requested with its spaces escaped
            // as %20.
            fn = filesToDownload[0].fileName;
            fn = fn.Replace(" ", "%20");
        }
        if (!stopped)
        {
            if (filesToDownload[0].form != null)
            {
                web = new WWW(fn, filesToDownload[0].form);
            }
            else
            {
                web = new WWW(fn);
            }
            // Completion is handled in Update, which polls web.isDone; nothing runs after this
            // yield.
            yield return web;
        }
        else
        {
            yield return null;
        }
    }

    IEnumerator InternalUpload()
    {
        // Spinner
        if (spinner)
        {
            spinner.SetActive(true);
            Canvas.ForceUpdateCanvases();
        }

        isUploading = true;

        // Reads the whole source file into memory and posts it as "theFile", with the destination
        // path and lower-cased company folder, to the upload script on the logged-in server.
        byte[] buffer = File.ReadAllBytes(filesToUpload[0].srcFile);

        WWWForm post = new WWWForm();
        post.AddField("CompanyFolder", filesToUpload[0].companyFolder);
        post.AddField("FilePath", filesToUpload[0].dstFile);
        post.AddBinaryData("theFile", buffer, filesToUpload[0].dstFile, "application/zip");

        String url = GLB.loginData.server + "/Unity/upload_file.php";

        web = new WWW(url, post);
        yield return web;
    }

    /// <summary>
    /// Clears the cache.
    /// </summary>
    public void ClearCache()
    {
        // Deletes every listed file from disk and resets the byte count; files that sit in the
        // folder but aren't listed stay.
        while (cachedFiles.Count > 0)
        {
            CachedFile info = cachedFiles[0];
            string fileName = CombinePath(cacheFolder, info.name);
            File.Delete(fileName);
            cachedFiles.RemoveAt(0);
        }
        totalBytesInCache = 0;
    }

    public void Update()
    {
        // Each frame either polls the active download, polls the active upload, or starts the next
        // queued transfer, in that order of priority.
        if (isDownloading)
        {
            if (web.isDone)
            {
                currentNumber++;
                if (string.IsNullOrEmpty(web.error))
                {
                    // Only these extensions are cached; StoreFile also skips file: URLs, so a
                    // cache hit is not written again.
                    if (
                        (web.url.ToLower().EndsWith(".png")) ||
                        (web.url.ToLower().EndsWith(".jpg")) ||
                        (web.url.ToLower().EndsWith(".4tgz"))
                       )
                    {
                        StoreFile(web.url, web.bytes);
                    }
                    // The callback receives a WebData on success and on error alike, so it must
                    // check error itself.
                    filesToDownload[0].callbackGameObject.SendMessage(filesToDownload[0].method, new WebData(web));
                }
                else
                {
                    filesToDownload[0].callbackGameObject.SendMessage(filesToDownload[0].method, new WebData(web));
                }
                web.Dispose();
                isDownloading = false;
                // A failure while removing the head is logged instead of thrown, so the rest of
                // this frame's handling continues.
                try
                {
                    filesToDownload.RemoveAt(0);
                }
                catch (Exception x)
                {
                    Debug.Log(x.Message);
                }

                if (filesToDownload.Count == 0)
                {
                    Invoke("HideSpinner", spinnerDelay);
                    ResetProgress();
                    isDownloading = false;
                }
            }
            else
            {
            }
        }
        else if (isUploading)
        {
            if (web.isDone)
            {
                currentNumber++;
                if (string.IsNullOrEmpty(web.error))
                {
                    filesToUpload[0].callbackGameObject.SendMessage(filesToUpload[0].method, new WebData(web));
                }
                else
                {
                    filesToUpload[0].callbackGameObject.SendMessage(filesToUpload[0].method, new WebData(web));
                }
                web.Dispose();
                isUploading = false;
                try
                {
                    filesToUpload.RemoveAt(0);
                }
                catch (Exception x)
                {
                    Debug.Log(x.Message);
                }
                if (filesToUpload.Count == 0)
                {
                    Invoke("HideSpinner", spinnerDelay);
                    ResetProgress();
                }
            }
            else
            {
            }
        }
        else
        {
            // Downloads take priority: an upload starts only when the download queue is empty.
            if (filesToDownload.Count > 0)
            {
                StartCoroutine("InternalDownload");
            }
            else
            {
                if (filesToUpload.Count > 0)
                {
                    StartCoroutine("InternalUpload");
                }
                else
                {
                    // No more files to download
                }
            }
        }
    }

    /// <summary>
    /// Read files in cache folder
    /// </summary>
    private void GetCachedFiles()
    {
        // Indexes every file in the cache folder in the order GetFiles returns them;
        // ClearCachedFiles later evicts from the front of this list.
        totalBytesInCache = 0;

        DirectoryInfo d = new DirectoryInfo(cacheFolder);
        FileInfo[] infos = d.GetFiles("*.*");
        foreach (FileInfo fi in infos)
        {
            CachedFile info = new CachedFile(fi.Name, fi.Length);
            totalBytesInCache += fi.Length;
            cachedFiles.Add(info);
        }
    }

    /// <summary>
    /// Builds a file name
    /// </summary>
    /// <returns>A file name.</returns>
    /// <param name="prefix">Prefix.</param>
    /// <param name="postfix">Postfix.</param>
    private string CombinePath(string prefix, string postfix)
    {
        // Joins the parts with exactly one slash between them; for example, "a/b" and "/c.png/"
        // give "a/b/c.png". Slashes inside postfix remain.
        if (!prefix.EndsWith("/")) prefix += "/";
        postfix = postfix.Trim('/');
        return prefix + postfix;
    }

    /// <summary>
    /// Stores a downloaded file.
    /// </summary>
    /// <param name="url">URL.</param>
    /// <param name="data">Data.</param>
    private void StoreFile(string url, byte[] data)
    {
        // Writes the data under the decoded last path segment of the URL, appends an entry to the
        // end of cachedFiles, then trims the cache.
        if (!url.StartsWith("file:"))
        {
            string fileName = GetFileName(url);
            string fn = CombinePath(cacheFolder, LastSegment(WWW.UnEscapeURL(fileName)));
            File.WriteAllBytes(fn, data);

            CachedFile info = new CachedFile(fileName, data.Length);
            totalBytesInCache += data.Length;
            cachedFiles.Add(info);

            ClearCachedFiles();
        }
    }

    /// <summary>
    /// Makes the cached files smaller than MAX_BYTES (500 Mb).
    /// </summary>
    public void ClearCachedFiles()
    {
        // Removes entries from the front of cachedFiles, subtracting each recorded size, until the
        // total is at most MAX_BYTES; entries added by StoreFile during this run are evicted last.
        while (totalBytesInCache > MAX_BYTES)
        {
            CachedFile fileInfo = cachedFiles[0];
            totalBytesInCache -= fileInfo.size;
            string fileName = CombinePath(cacheFolder, fileInfo.name);
            File.Delete(fileName);
            cachedFiles.RemoveAt(0);
        }
    }

    /// <summary>
    /// Writes the array to a new or truncated file and returns true; on an exception it logs the
    /// message and returns false.
    /// </summary>
    private bool ByteArrayToFile(string _FileName, byte[] _ByteArray)
    {
        try
        {
            // Open file for writing
            System.IO.FileStream _FileStream = new System.IO.FileStream(_FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            // Writes a block of bytes to this stream using data from a byte array.
            _FileStream.Write(_ByteArray, 0, _ByteArray.Length);

            // close file stream
            _FileStream.Close();

            return true;
        }
        catch (Exception _Exception)
        {
            Debug.LogError(_Exception.Message);
        }
        // error occured, return false
        return false;
    }

    /// <summary>
    /// Takes the text after the last '/', decodes it and drops any path that encoded slashes bring
    /// back. For example, ".../My%20Model.png" gives "My Model.png", and "a%2Fb.png" decodes to
    /// "a/b.png" and yields "b.png".
    /// </summary>
    private string GetFileName(string path)
    {
        string[] words = path.Split('/');
        return LastSegment(UnEscapeURL(words[words.Length - 1]));
    }

    /// <summary>
    /// LastIndexOfAny returns -1 when neither separator occurs, so the whole name is returned.
    /// </summary>
    private static string LastSegment(string name)
    {
        return name.Substring(name.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
    }

    private string EscapeURL(string url)
    {
        url = WWW.EscapeURL(url);
        url = url.Replace("+", "%20");
        return url;
    }

    /// <summary>
    /// Any '+' still present after decoding becomes a space, mirroring EscapeURL.
    /// </summary>
    private string UnEscapeURL(string url)
    {
        url = WWW.UnEscapeURL(url);
        url = url.Replace("+", " ");
        return url;
    }

    /// <summary>
    /// Hides the spinner.
    /// </summary>
    private void HideSpinner()
    {
        // Runs spinnerDelay seconds after Invoke and acts only if no download is queued by then.
        // The DownloadsCompleted notice is sent only when a spinner is assigned.
        if (filesToDownload.Count == 0)
        {
            if (spinner)
            {
                spinner.SetActive(false);
                if (messageReceiver != null)
                {
                    messageReceiver.SendMessage("DownloadsCompleted", null, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// Clears the folder.
    /// </summary>
    /// <param name="folderName">Folder name.</param>
    public static void ClearFolder(string folderName)
    {
        // Deletes only the files directly inside the folder; subfolders and their contents stay.
        string[] files = System.IO.Directory.GetFiles(folderName);
        foreach (string s in files)
        {
            System.IO.File.Delete(s);
        }
    }

    /// <summary>
    /// Gets the remaining files.
    /// </summary>
    /// <returns>The remaining files.</returns>
    public int GetRemainingFiles()
    {
        // Counts queued downloads, including the one in progress, since the head is removed only
        // after it completes; uploads are not counted.
        return filesToDownload.Count;
    }

    /// <summary>
    /// Reset downloaded progress.
    /// </summary>
    private void ResetProgress()
    {
        // total and actual are optional progress bars; both are set back to empty.
        if (total != null) total.fillAmount = 0;
        if (actual != null) actual.fillAmount = 0;
    }

}
