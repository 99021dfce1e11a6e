/*
 * Downloads level files from a remote server and caches them once per run. Update starts
 * UpdateAllLevels while nothing is running and the run is not yet inited. StartUpdateProcess
 * compares a version number read from url + versionFilename with GameData's levelsVersion. When
 * the server's number is higher, LoadAndCacheLevels downloads a zip into the temp cache, extracts
 * it into persistent data and saves the new version. A parallel coroutine shows a loading bar
 * until isUpdateCompleted is set. CheckInternetCoroutine aborts the update after five seconds if
 * the zip download has shown no progress. GetLevel reads a cached level file as JSON.
 */
using System.Collections;
using System.Text;
using System.Net;
using System.IO;
using Ionic.Zip;
using System;
using Newtonsoft.Json;
using UnityEngine;

public class RemoteLevelsConfig : MonoBehaviour
{
    private static RemoteLevelsConfig instance = null;

    public static RemoteLevelsConfig Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Before the first run isUpdateCompleted starts true, so this reads false until
    /// StartUpdateProcess begins.
    /// </summary>
    public bool IsUpdateStarted { get { return !isUpdateCompleted; } }

    public int levelsToLoad;

    public string url = string.Empty;
    public string levelsPrefixName = string.Empty;
    public string levelsIdFormat = string.Empty;
    public string levelsSuffixName = string.Empty;
    public string versionFilename = string.Empty;
    public string token = string.Empty;
    public string zipName = string.Empty;

    /// <summary>
    /// Starting true lets the first Update trigger a run. isInited turns true after any outcome
    /// (offline, timeout, failure or success), which stops further runs.
    /// </summary>
    private bool isUpdateCompleted = true;
    private bool isInited;

	private bool isZipDownloadStarted;

    private Coroutine updateCoroutine;

    private LoadingBarViewPopups loadingBar;

    private void Start()
    {
        DontDestroyOnLoad(this);

        instance = this;
    }

    private void Update()
    {
        // StartUpdateProcess clears isUpdateCompleted before its first yield, so the next frame
        // does not start a second run.
        if (!isInited && isUpdateCompleted)
        {
            UpdateAllLevels();
        }
    }

	public void UpdateAllLevels()
    {
        // The handle is kept so CheckInternetCoroutine can stop this coroutine.
        updateCoroutine = StartCoroutine(StartUpdateProcess());
        StartCoroutine(StartShowingLoadingBar());
    }

    private IEnumerator StartUpdateProcess()
    {
        isUpdateCompleted = false;
        isZipDownloadStarted = false;
        // When offline, the run is marked done and inited at once, so it is not retried during
        // this session.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            isUpdateCompleted = true;
            isInited = true;
            if (NoInternetConnectionView.Instance != null)
            {
                NoInternetConnectionView.Instance.Show();
            }
            yield break;
        }

        StartCoroutine(CheckInternetCoroutine());

        loadingBar = LoadingBarViewPopups.InstancePopup;

        WWW checkWww = new WWW(url + versionFilename);
        yield return checkWww;

        if (string.IsNullOrEmpty(checkWww.error))
        {
            int serverVersion = 0;
            try
            {
                serverVersion = int.Parse(checkWww.text);
            }
            catch (FormatException fe)
            {
                Debug.LogWarning(fe.Message);
                // A body that is not an integer becomes -1, which is never above a non-negative
                // stored version, so no download happens.
                serverVersion = -1;
            }

            // Example: server 4 and stored 3 start a download; server 3 keeps the existing cache.
            if (serverVersion > GameData.Get().levelsVersion)
            {
                yield return LoadAndCacheLevels(serverVersion);
            }
        }
        else
        {
            Debug.LogErrorFormat("RemoteLevelsConfig update process error (version check): {0}", checkWww.error);
            Debug.LogErrorFormat("RemoteLevelsConfig update process response header (version check): {0}", checkWww.responseHeaders);
        }

        Debug.Log("Levels loading process was completed!");
        // Reached after a successful run, a version-check error or when no newer version exists;
        // every one of these hides the loading bar and blocks reruns.
        isUpdateCompleted = true;
        isInited = true;
    }

    private IEnumerator LoadAndCacheLevels(int serverVersion)
    {
        string zipFilename = PathToTempFile + zipName;
        // Any old zip is deleted so the download writes a fresh file.
        if (File.Exists(zipFilename))
        {
            File.Delete(zipFilename);
        }


        bool isZipDownloaded = false;
        bool isZipFailed = false;
        int downloadProgress = 0;

        WebClient wc = new WebClient();
        wc.DownloadProgressChanged += (sender, e) =>
        {
            // isZipDownloadStarted is set only once an earlier event has reported a nonzero
            // percentage; CheckInternetCoroutine reads this flag.
            if (downloadProgress != 0)
            {
                isZipDownloadStarted = true;
            }
            downloadProgress = e.ProgressPercentage;
        };
        wc.DownloadFileCompleted += (sender, e) =>
        {
            isZipDownloaded = true;
            if (e.Error != null)
            {
                isZipFailed = true;
                if (!string.IsNullOrEmpty(e.Error.ToString()))
                {
                    Debug.LogErrorFormat("Error during zip download process: {0}", e.Error);
                }
                else
                {
                    Debug.LogWarning("Zip was downloaded!");
                }
            }
            else
            {
                Debug.Log("Zip was downloaded!");
            }
        };

        wc.DownloadFileAsync(new Uri(url + zipName), zipFilename);

        // The handlers only set captured locals, which this loop polls once per frame while it
        // shows the percentage.
        while (!isZipDownloaded)
        {
            loadingBar.ShowLoadingPercents(downloadProgress);
            yield return GlobalActions._waitForEndOfFrame;
        }
        wc.Dispose();

        // A failed download leaves no zip to extract; the version stays, so the next start tries again.
        if (isZipFailed)
        {
            loadingBar.HideLoadingPercents();
            yield break;
        }

        ZipFile zf = new ZipFile(zipFilename);
        int extractProgress = 0;
        bool extractionDone = false;
        zf.ExtractProgress += (sender, e) =>
        {
            if (e.EntriesTotal != 0)
            {
                // Example: 30 of 120 entries extracted gives 30*100/120 = 25.
                extractProgress = ((e.EntriesExtracted*100)/e.EntriesTotal);
            }

            if (e.EventType == Ionic.Zip.ZipProgressEventType.Extracting_AfterExtractAll)
            {
                extractionDone = true;
            }
            else if (e.EventType == Ionic.Zip.ZipProgressEventType.Error_Saving)
            {
                extractionDone = true;
                Debug.LogError("Some error occured during zip extraction!");
            }
        };
        // DotNetZip raises the progress events during this call.
        zf.ExtractAll(PathToFile, ExtractExistingFileAction.OverwriteSilently);

        while (!extractionDone)
        {
            loadingBar.ShowLoadingPercents(extractProgress);
            yield return GlobalActions._waitForEndOfFrame;
        }
        zf.Dispose();

        Debug.Log("Levels were extracted from zip !");
        // The version is stored only after extraction, so a run that stops during download tries
        // again on the next launch.
        GameData.Get().levelsVersion = serverVersion;
        GameData.Get().Save();

        loadingBar.HideLoadingPercents();
    }

    private string PathToTempFile { get { return Application.temporaryCachePath + "/"; } }

    private string PathToFile { get { return Application.persistentDataPath + "/"; } }

    private IEnumerator StartShowingLoadingBar()
    {
        // The UI manager may appear later than this object, so the coroutine waits frame by frame
        // for it.
        while (UIViewManager.Instance == null)
        {
            yield return GlobalActions._waitForEndOfFrame;
        }

        UIViewManager.Instance.ShowLoadingBar();

        while (!isUpdateCompleted)
        {
            yield return GlobalActions._waitForEndOfFrame;
        }

        UIViewManager.Instance.HideLoadingBar();
    }

    public GameMap GetLevel(int levelId)
    {
        // Returns null when the file is missing, so callers can tell that no cached copy exists.
        string levelPath = PathToFile + GetLevelsFileName(levelId);
        Debug.LogFormat("<color=yellow> path to file: {0} </color>", levelPath);

        if (!File.Exists(levelPath))
        {
            return null;
        }

        Debug.LogFormat("Attempt to load level {0} from cache...", levelId + 1);
        var levelStr = File.ReadAllText(levelPath);
        return levelStr == null ? null : JsonConvert.DeserializeObject<GameMap>(levelStr);
    }

    public string GetLevelsFileName(int levelId)
    {
        var sb = new StringBuilder(levelsPrefixName);
        // levelId is zero-based and file numbers start at 1: with prefix "level_", format "{0:D3}"
        // and suffix ".json", id 0 gives "level_001.json".
        sb.Append(string.Format(levelsIdFormat, levelId + 1));
        sb.Append(levelsSuffixName);
        return sb.ToString();
    }

    public bool IsInitialized { get { return isInited; } }

    private IEnumerator CheckInternetCoroutine()
    {
        // After five seconds, if the update is still running and the device is offline or the zip
        // has shown no progress, it shows the no-connection view, marks the update done and stops
        // the update coroutine. This also applies while the version check is still waiting.
        yield return GlobalActions._wait5Seconds;

        if (isUpdateCompleted)
        {
            yield break;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable || ! isZipDownloadStarted)
        {
            NoInternetConnectionView.Instance.Show();
			isUpdateCompleted = true;
			isInited = true;
			StopCoroutine(updateCoroutine);
        }
    }
}
