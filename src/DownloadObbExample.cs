/*
 * Checks and fetches the game's downloadable content against a JSON manifest served over HTTPS,
 * then hands off to the game. ValidateDLC downloads the manifest, deletes local files that are not
 * listed, and drops from the request list each asset whose sidecar _version.json matches the
 * manifest CRC and the file's size. It reports true only when nothing is left. KickOffDownload
 * then starts a background thread that fetches each remaining asset in order through
 * StartDownload, DownloadFile and FileDownload, which stream the body into a shared tempBuffer
 * file before DecompressFile moves it into place. Results travel back through the downloadCallback
 * field as an empty string for success, "retry" or "no connection". Update reads the volatile
 * progress fields each frame, and UI calls are queued to the main thread.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public class DownloadObbExample : MonoBehaviour
{
// =======================================================================================
// Variables
// =======================================================================================

    private string expPath;
    private string logtxt;

    // Different backgrounds and skins to play with
    public Texture2D background;
    public GUISkin mySkin;

    public bool useGoogleDownloader = false;

    // Downloader utility stuff
    private float progressPercent = 0;

    /// <summary>
    /// serverManifestInfo holds the manifest as parsed; requestManifestInfo holds copies of its
    /// entries and shrinks to the assets still needed, so removals never touch the parsed list.
    /// </summary>
    private volatile ManifestInfo serverManifestInfo = new ManifestInfo();
    private volatile ManifestInfo requestManifestInfo = new ManifestInfo();

    private volatile string targetFileInfo = string.Empty;
    private string fileToDownload = string.Empty;

    private int MaxChunkSize = 20971520; // 20 MiB

    private string host = "assets-cdn.example";

    /// <summary>
    /// Per-download state written on the download thread and read elsewhere. n counts body bytes
    /// received so far and contentLength is the body size from the response header, so n /
    /// contentLength is the progress fraction.
    /// </summary>
    private volatile string currentFile = string.Empty;
    private volatile int numRetries = 0;
    private volatile uint contentLength;
    private volatile int n;
    private volatile int read;

    /// <summary>
    /// Connection objects for the current transfer, opened in DownloadFile and closed at the end of
    /// FileDownload.
    /// </summary>
    private volatile NetworkStream networkStream;
    private volatile SslStream secureStream;
    private volatile FileStream fileStream;
    private volatile Socket client;

    private string serverURL = string.Empty;
    private volatile string dataPath = string.Empty;

    /// <summary>
    /// hasStarted is true only while FileDownload runs. During that time Update adds frame time to
    /// timerCounter, which FileDownload resets to zero at each read attempt.
    /// </summary>
    private volatile bool hasStarted = false;
    private GameObject bootUI;
    private volatile bool noconnection = false;
    private volatile float timerCounter = 0;

    /// <summary>
    /// Completion callback for the asset currently downloading. StartDownload replaces it for each
    /// asset, and it receives an empty string, "retry" or "no connection".
    /// </summary>
    private volatile Action<string> downloadCallback;
    private List<string> debugLog = new List<string>();
    
// =======================================================================================
// Public Members
// =======================================================================================

    private void Awake()
    {
        // Every asset URL is rooted at a folder named after BuildInfo.CL, so each build reads its
        // own manifest and files.
        serverURL = "https://assets-cdn.example/assets/android/" + BuildInfo.CL;
        // Captured on the main thread so the download thread can build paths from a plain field.
        dataPath = Application.persistentDataPath;
    }

    private void Start()
    {
        bootUI = GameObject.Find("BootUI");

        //Disable screensaver
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Lets the download thread and frame updates keep running when the app loses focus;
        // LaunchMain turns this back off.
        Application.runInBackground = true;
        if (bootUI)
        {
            bootUI.BroadcastMessage("OpenBootDownloader");
        }
    }

    /// <summary>
    /// Looks up a manifest entry by name with a linear scan and returns null if it is absent. Names
    /// containing "Bundles" get ".gz" appended because DecompressFile stores those assets with
    /// ".gz" removed, so the local file "Bundles/ui" matches the manifest entry "Bundles/ui.gz".
    /// </summary>
    private ManifestInfo.ManifestAsset GetManifestAsset(ManifestInfo manifest, string id)
    {
        string targetId = id;

        if (id.Contains("Bundles"))
        {
            targetId += ".gz";
        }

        for (int x = 0; x < manifest.assetList.Count; ++x)
        {
            if (manifest.assetList[x].assetName == targetId)
            {
                return manifest.assetList[x];
            }
        }

        return null;
    }

    /// <summary>
    /// Coroutine that decides whether any assets still need downloading and reports it through cb:
    /// true when every manifest asset is present and verified, false when downloads remain or disk
    /// space is short. When the manifest itself cannot be fetched, cb is not called; a first run
    /// shows a popup and a later run goes through NoConnection. GetDLC downloads from the
    /// requestManifestInfo built here.
    /// </summary>
    public IEnumerator ValidateDLC(bool firstTime, Action<bool> cb)
    {
        // Check OBB is not there - delete it just incase
        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        // Deletes the file at the main expansion path when one exists, before the downloaded
        // content is checked.
        if (!string.IsNullOrEmpty(expPath))
        {
            string mainPath = GooglePlayDownloader.GetMainOBBPath_ifNoExist(expPath);
            if (File.Exists(mainPath)) File.Delete(mainPath);
        }

        DebugDownloadLog("TRYING TO DOWNLOAD MANIFEST: " + serverURL + "/DLCManifest.json");

        this.debugLog.Clear();

        // Trigger download from manifest
        var w = new UnityEngine.WWW(serverURL+"/DLCManifest.json");
        yield return w;

        if(!string.IsNullOrEmpty(w.error))
        {
            DebugDownloadLog("Cannot download DLCManifest!");

            if (firstTime)
            {
                DebugDownloadLog("Cannot download DLCManifest1!");
                PlatformHelper.Instance.ShowMessagePopup(string.Empty, LocalizationManager.Instance.Localize("ID_BOOT_CANNOT_CONNECT"));
            }
            else
            {
                DebugDownloadLog("Cannot download DLCManifest2!");
                NoConnection();
            }
            yield break;
        }

        // Parse results
        serverManifestInfo = new ManifestInfo();
        JsonConvert.PopulateObject(w.text, serverManifestInfo);

        // Each entry is copied so removing verified assets below leaves serverManifestInfo whole.
        requestManifestInfo = new ManifestInfo();
        for (int n = 0; n < serverManifestInfo.assetList.Count; ++n)
        {
            requestManifestInfo.assetList.Add(new ManifestInfo.ManifestAsset(serverManifestInfo.assetList[n]));
        }

        // Assume all assets need to be downloaded
        string dataFolder = Application.persistentDataPath + "/GameData/";
        if (!Directory.Exists(dataFolder))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/GameData");
        }

        if (Directory.Exists(dataFolder))
        {
            // Walks every file under GameData, subfolders included.
            string[] files = Directory.GetFiles(dataFolder, "*.*", SearchOption.AllDirectories);
            for (int x = 0; x < files.Length; ++x)
            {
                // Skip manifest files
                if (files[x].Contains("_version"))
                    continue;

                // Validate the file is in the manifest
                string filename = files[x].Replace(dataFolder, string.Empty);

                var extension = Path.GetExtension(filename);
                var filenameext = dataFolder + filename;

                // The sidecar name replaces the extension, or is appended when there is none.
                // "Data/a.bin" gives "Data/a_version.json" and "Bundles/ui" gives
                // "Bundles/ui_version.json", the same name GetDLC derives from "Bundles/ui.gz".
                if (!string.IsNullOrEmpty(extension))
                {
                    filenameext = filenameext.Replace(extension, "_version.json");
                }
                else
                {
                    filenameext += "_version.json";
                }

                var assetInfo = this.GetManifestAsset(this.requestManifestInfo, filename);

                // Remove if we can't find it in manifest
                if (assetInfo == null)
                {
                    File.Delete(files[x]);

                    if (File.Exists(filenameext))
                    {
                        File.Delete(filenameext);
                    }
                }
                else // Else validate crc
                {
                    // An asset with no sidecar stays in the request list, so a file whose download
                    // never finished is fetched again.
                    if (File.Exists(filenameext))
                    {
                        var jsonString = File.ReadAllText(filenameext);
                        var verData = new ManifestInfo.ManifestAsset();

                        JsonConvert.PopulateObject(jsonString, verData);

                        // The asset is dropped only when the sidecar's CRC equals the manifest's
                        // and the local file length equals the sidecar's size; the file contents
                        // are not hashed here.
                        long val = (new FileInfo(files[x])).Length;

                        // remove from manifest request we already have it
                        if ((verData.assetCRC == assetInfo.assetCRC) && 
                            (verData.assetSize == val))
                        {
                            this.requestManifestInfo.assetList.Remove(assetInfo);
                        }
                    }
                }
            }
        }

        int verCheck = PlayerPrefs.GetInt("LastVersion", 0);
        // After a build change, any partial tempBuffer is deleted and the saved resume position
        // reset, so values from another build do not reduce the space check below.
        if (verCheck != BuildInfo.CL)
        {
            string bufferFile = Application.persistentDataPath + "/GameData/" + "tempBuffer";
            if (File.Exists(bufferFile))
                File.Delete(bufferFile);

            PlayerPrefs.SetInt("LastDownloadPosition", 0);

            PlayerPrefs.SetInt("LastVersion", BuildInfo.CL);
        }

        long bytesRequired = 0;
        for (int n = 0; n < this.requestManifestInfo.assetList.Count; ++n)
        {
            bytesRequired += this.requestManifestInfo.assetList[n].assetSize;
        }

        // The saved position is subtracted from the total and clamped at zero. For example, 300 MB
        // required with 100 MB already saved checks for 200 MB.
        int startPos = PlayerPrefs.GetInt("LastDownloadPosition", 0);
        long spaceRequired = bytesRequired - startPos;
        if (spaceRequired <= 0)
        {
            spaceRequired = 0;
        }

        // Too little free space reports false and stops, the same value as when downloads remain.
        if (!PlatformHelper.Instance.DoWeHaveEnoughDiskSpace((ulong)spaceRequired))
        {
            cb(false);
            yield break;
        }

        // Are we done?
        if (this.requestManifestInfo.assetList.Count == 0)
        {
            cb(true);
            yield break;
        }
        else
        {
            // false here means requestManifestInfo still holds assets for GetDLC to fetch.
            cb(false);
        }
    }
       
    private void DebugDownloadLog(string s)
    {
    }

    private void ClearLog()
    {
    }

    /// <summary>
    /// Sends a hand-built HTTP/1.1 GET over TLS on port 443 to host, reads the response headers and
    /// opens tempBuffer for the body. On success it calls FileDownload on the same thread, so the
    /// whole transfer blocks the caller. A failed connect, a failed handshake, a non-2xx status or
    /// a missing Content-Length is caught; the socket is then closed and NoConnection is called.
    /// </summary>
    private void DownloadFile(string uri, string targetFile)
    {
        // Only spaces are percent-encoded. Connection: close asks the server to close the socket
        // after the body.
        string getString = "GET " + uri.Replace(" ", "%20") + " HTTP/1.1\r\n";
        getString += "Host: " + host + "\r\n";
        getString += "User-Agent: undefined\r\n";
        getString += "Connection: close\r\n\r\n";

        n = 0;

        read = 0;

        progressPercent = 0;

        DebugDownloadLog("Creating socket for " + uri);
        this.client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        DebugDownloadLog("Setting up streams..");

        try
        {
            this.client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontLinger, false);

            var result = client.BeginConnect(host, 443, null, null);

            // Waits up to 5 seconds, and the result is then judged by client.Connected.
            bool success = result.AsyncWaitHandle.WaitOne(5000, true);

            if (!this.client.Connected)
            {
                this.client.Close();

                throw new IOException("Failed to connect server.");
            }
            else
            {
                this.networkStream = new NetworkStream(this.client);
                this.secureStream = new SslStream(this.networkStream, false);
                // Performs the TLS handshake for host before any request bytes are sent.
                this.secureStream.AuthenticateAsClient(host);

                byte[] data = Encoding.Default.GetBytes(getString);
                this.secureStream.Write(data, 0, data.Length);

                // Parse header1   
                BinaryReader br = new BinaryReader(this.secureStream, Encoding.Default);

                // Check if we have a range header in response
                string header = string.Empty;
                string tempHeader;
                // Reads each header line one char at a time up to its \r and drops the following
                // \n. It stops after the empty line that ends the headers.
                do
                {
                    tempHeader = string.Empty;
                    char myChar;

                    while (true)
                    {
                        myChar = br.ReadChar();
                        if (myChar == '\r')
                        {
                            break;
                        }

                        tempHeader += myChar;
                    }

                    myChar = br.ReadChar(); // skip the \n char before compare the temp_header

                    header = header + tempHeader + "\r\n";
                }
                while (tempHeader.Length > 0);

                // The status line must be 2xx, e.g. "HTTP/1.1 200 OK"; anything else throws into
                // the catch below.
                if (!Regex.IsMatch(header, @"^HTTP/\d(\.\d)?\s+2\d\d"))
                {
                    throw new IOException("Unexpected response status.");
                }

                Regex rx1 = new Regex(@"(?<=Content-Length:\s)\d+", RegexOptions.IgnoreCase);

                // A header without Content-Length yields an empty match, which uint.Parse rejects,
                // ending in NoConnection.
                this.contentLength = uint.Parse(rx1.Match(header).Value);

                string bufferFile = dataPath + "/GameData/" + "tempBuffer";

                // FileMode.Create truncates any earlier tempBuffer, so each transfer fills the
                // buffer from zero.
                fileStream = new FileStream(bufferFile, FileMode.Create);
                this.currentFile = targetFile;
            }

        }
        catch (Exception e)
        {
            DebugDownloadLog("GENERAL SOCKET BLEH!");

            if (null != this.client)
            {
                this.client.Close();
            }

            NoConnection();
            return;
        }

        FileDownload();
    }

    /// <summary>
    /// Streams the response body into tempBuffer until contentLength bytes have arrived, updating
    /// progressPercent after each read, then closes the file and socket. A stream that cannot be
    /// read, a zero-byte read or any exception leads to NoConnection. Otherwise the buffer goes to
    /// DecompressFile and the callback gets an empty string.
    /// </summary>
    private void FileDownload()
    {
        // 8 MiB read buffer; each Read returns at most this many bytes.
        byte[] contents = new byte[8388608];

        bool didBreakLoop = false;

        this.timerCounter = 0f;
        hasStarted = true;
        DebugDownloadLog("In Filedownload...");

        try
        {
            while (n < contentLength)
            {
                // Skip
                System.Threading.Thread.Sleep(10);

                // Check connection status
                if (!this.secureStream.CanRead)
                {
                    DebugDownloadLog("Cannot read networks tream!");
                    didBreakLoop = true;
                    timerCounter = 0;
                    break;
                }

                // Reads block for at most 10 seconds before failing
                this.secureStream.ReadTimeout = 10000;
                // Rad data
                try
                {
                    numRetries = 0;
                    timerCounter = 0;
                    DebugDownloadLog("Start read");
                    read = this.secureStream.Read(contents, 0, contents.Length);
                    DebugDownloadLog("Reading network stream..." + read);
                    // Zero means the server closed the stream before contentLength bytes arrived,
                    // which is treated as a failure.
                    if (read == 0)
                    {
                        DebugDownloadLog("Failed to read...break");
                        didBreakLoop = true;
                        break;
                    }
                    n += read;

                    System.Threading.Thread.Sleep(100);

                    DebugDownloadLog("Writing...");
                    this.fileStream.Write(contents, 0, read);
                    DebugDownloadLog("Writing Done...");
                }
                catch (System.IO.IOException ioe)
                {
                    didBreakLoop = true;
                    DebugDownloadLog("Exception while file reading!");
                    break;
                }
                DebugDownloadLog("Writing Done...");
                // Fraction of the body received. For example, 6291456 of 8388608 bytes gives 0.75,
                // which Update forwards to the UI.
                float val = (float)n / contentLength;
                progressPercent = val;
            }
        }
        catch (System.Exception e)
        {
            DebugDownloadLog("Where are we??");
            didBreakLoop = true;
        }

        DebugDownloadLog("Filedownload done");

        if (null != fileStream)
        {
            this.fileStream.Flush();
            this.fileStream.Close();
        }

        // Socket errors while disconnecting are ignored, because the transfer outcome is already
        // decided.
        try
        {
            if (this.client.Connected)
            {
                this.client.Disconnect(false);
            }
            this.client.Close();
        }
        catch (System.Net.Sockets.SocketException e)
        {

        }
        hasStarted = false;
        if (didBreakLoop)
        {
            NoConnection();
            return;
        }

        // Only a non-empty body is decompressed or copied. With a Content-Length of zero the
        // callback fires without touching the target file.
        if (!string.IsNullOrEmpty(currentFile))
        {
            if (this.contentLength > 0)
            {
                DecompressFile(this.currentFile, () =>
                {
                    downloadCallback("");
                });
            }
            else
            {
                downloadCallback("");
            }
        }
        else
        {
            downloadCallback("");
        }
    }

    /// <summary>
    /// Runs each frame on the main thread. It advances timerCounter while a transfer runs and
    /// forwards progressPercent, written by the download thread, to the boot UI.
    /// </summary>
    private void Update()
    {
        if (hasStarted)
        {
            this.timerCounter += Time.deltaTime;
        }

        if (bootUI)
        {
            bootUI.BroadcastMessage("UpdateFileDownloadStatus", progressPercent);
        }
    }

    /// <summary>
    /// Downloads every asset left in requestManifestInfo on a new background thread, one after
    /// another, then calls LaunchMain unless one ended with "no connection". StartDownload runs the
    /// whole transfer and invokes its callback before returning, so the callback can change the
    /// loop index and flags directly.
    /// </summary>
    private void GetDLC()
    {
        bootUI.GetComponent<BootScript>().UpdateOverallDownloadStatus(0, this.requestManifestInfo.assetList.Count);

        string bufferFile = Application.persistentDataPath + "/GameData/tempBuffer";

        if (File.Exists(bufferFile))
            File.Delete(bufferFile);

        Thread downloadThread = new Thread(() =>
        {
            DebugDownloadLog("Start downloads..");

            bool launchMain = true;

            for (int i = 0; i < requestManifestInfo.assetList.Count; ++i)
            {
                if (!launchMain)
                {
                    break;
                }

                bool downloaded = false;
                
                targetFileInfo = requestManifestInfo.assetList[i].assetName;

                StartDownload(requestManifestInfo.assetList[i].assetName, (result) =>
                {
                    if (!string.IsNullOrEmpty(result))
                    {
                        if (result.Contains("no connection"))
                        {
                            launchMain = false;
                        }
                        else
                        {
                            // "retry" steps i back so the loop's ++i fetches the same asset again.
                            // NoConnection sends "no connection" once its retry count reaches 3,
                            // which stops the loop.
                            i--;
                            downloaded = true;
                        }
                    }
                    else
                    {
                        // On success the manifest entry, with its CRC and size, is written as the
                        // sidecar that ValidateDLC later checks to skip this asset.
                        string resultJson = JsonConvert.SerializeObject(this.requestManifestInfo.assetList[i]);
                        
                        string filenameext = dataPath + "/GameData/" + requestManifestInfo.assetList[i].assetName;
                        var extension = Path.GetExtension(filenameext);
                        filenameext = string.IsNullOrEmpty(extension) ? filenameext + "_version.json" : filenameext.Replace(extension, "_version.json");
                        
                        File.WriteAllText(filenameext, resultJson);
                        Thread.Sleep(100);

                        // Counts are copied into locals so the queued UI update uses this
                        // iteration's values even if i changes before the main thread runs it.
                        int doneCount = i + 1;
                        int totalCount = this.requestManifestInfo.assetList.Count;
                        MainThreadManager.Instance.QueueEvent(() =>
                        {
                            bootUI.GetComponent<BootScript>().UpdateOverallDownloadStatus(doneCount, totalCount);
                        });
                    }
                });               
            }

            if (launchMain)
            {
                LaunchMain();
            }
        });

        downloadThread.Priority = System.Threading.ThreadPriority.AboveNormal;
        downloadThread.Start();
    }

    /// <summary>
    /// Starts the background downloads. ValidateDLC must have filled requestManifestInfo first;
    /// otherwise the list is empty and GetDLC goes straight to LaunchMain.
    /// </summary>
    public void KickOffDownload()
    {
        PlayerPrefs.SetInt("WifiOk", 1); // Assume ok.. testing purposes

        GetDLC();
    }

    /// <summary>
    /// Resets the byte count and chooses between retry and giving up. Each call adds one to
    /// numRetries; the call that brings it to 3 resets it, queues the no-connection screen and
    /// reports "no connection", while earlier calls report "retry". FileDownload clears numRetries
    /// at each read attempt.
    /// </summary>
    private void NoConnection()
    {
        n = 0;
        noconnection = true;

        this.DebugDownloadLog("NO CONNECTION!");

        if (bootUI)
        {
            DebugDownloadLog("NO CONNECTION1!");
            this.numRetries++;

            if (this.numRetries >= 3)
            {
                this.numRetries = 0;

                this.DebugDownloadLog("Show connection");

                MainThreadManager.Instance.QueueEvent(() =>
                {
                    bootUI.SendMessage("ShowNoConnection", SendMessageOptions.DontRequireReceiver);
                });

                this.downloadCallback("no connection");
            }
            else
            {
                this.DebugDownloadLog("RetryRequired");
                this.downloadCallback("retry");
            }
        }
        else
        {
            this.DebugDownloadLog("Waht!?!?");
        }
    }

    /// <summary>
    /// Moves the finished tempBuffer into GameData under the asset name. Names containing ".gz" are
    /// gunzipped into a file with ".gz" removed, so "Bundles/ui.gz" becomes "Bundles/ui"; other
    /// names are copied unchanged. tempBuffer is deleted before cb runs.
    /// </summary>
    private void DecompressFile(string targetFileInfo, Action cb)
    {
        DebugDownloadLog("Decompressing...");
        string bufferFile = dataPath + "/GameData/" + "tempBuffer";

        string destFile = dataPath + "/GameData/" + targetFileInfo;
                
        if (destFile.Contains(".gz"))
        {
            // File is compressed
            byte[] buffer = new byte[8388608];
            string tempFile = destFile.Replace(".gz", string.Empty);

            using (Stream sourceStream = System.IO.File.OpenRead(bufferFile))
            {
                using (Stream decompressionStream =
                    new BestHTTP.Decompression.Zlib.GZipStream(
                        sourceStream,
                        BestHTTP.Decompression.Zlib.CompressionMode.Decompress,
                        true))
                {
                    using (System.IO.FileStream fileStream = System.IO.File.Create(tempFile))
                    {
                        int bytesRead;
                        while ((bytesRead = decompressionStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            fileStream.Write(buffer, 0, bytesRead);
                        }
                    }
                }
            }

            DebugDownloadLog("Decompress DONE");

            if (File.Exists(bufferFile))
                File.Delete(bufferFile);

            cb();
        }
        else
        {
            // File is uncompressed
            byte[] buffer = new byte[8388608];
            
            using (Stream sourceStream = System.IO.File.OpenRead(bufferFile))
            {
                using (System.IO.FileStream fileStream = System.IO.File.Create(destFile))
                {
                    int bytesRead;
                    while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        fileStream.Write(buffer, 0, bytesRead);
                    }
                }
            }

            if (File.Exists(bufferFile))
                File.Delete(bufferFile);

            cb();
        }
    }

    /// <summary>
    /// Prepares one asset and runs its download on the calling thread. The sidecar is deleted
    /// first, so if the transfer is interrupted ValidateDLC finds no sidecar and requests the asset
    /// again. The asset's folder is created when missing.
    /// </summary>
    private void StartDownload(string file, Action<string> cb)
    {
        downloadCallback = cb;
        
        noconnection = false;

        DebugDownloadLog("Starting download file " + file);

        string filenameext = dataPath + "/GameData/" + file;
        var extension = Path.GetExtension(filenameext);
        filenameext = string.IsNullOrEmpty(extension) ? filenameext + "_version.json" : filenameext.Replace(extension, "_version.json");

        if(File.Exists(filenameext))
        {
            File.Delete(filenameext);
        }

        string preFile = Path.GetDirectoryName(dataPath + "/GameData/" + file);

        if (!Directory.Exists(preFile))
        {
            DirectoryInfo di = Directory.CreateDirectory(preFile);
            if(null == di)
            {
                cb("no connection");
                return;
            }
        }
            
        string serverFile = serverURL + "/" + file;
        string fileServerRelativeURL = "/assets/ios/" + BuildInfo.CL + "/" + file;
        fileServerRelativeURL = "/assets/android/" + BuildInfo.CL + "/" + file;

        DebugDownloadLog("Kicking off thread");

        DownloadFile(fileServerRelativeURL, file);
        
    }

    /// <summary>
    /// Hands off to the game from any thread by queuing work on the main thread. Background running
    /// is switched off and "LetsGo" is sent to this GameObject, which is ignored if no component
    /// handles it.
    /// </summary>
    public void LaunchMain()
    {
        // app.runInBackground = false need to be on main thread so...
        MainThreadManager.Instance.QueueEvent(() =>
        {
            Application.runInBackground = false;
            gameObject.SendMessage("LetsGo", SendMessageOptions.DontRequireReceiver);
        });

        
    }
}
