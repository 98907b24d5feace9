/*
 * Boot scene that, on Android, ensures the Google Play expansion file is present before loading
 * the start scene; elsewhere it loads the start scene at once. preload requests a download when
 * the main OBB file is missing. loadLevel then polls every half second until its path appears,
 * loads it once through the WWW cache and switches scenes on success.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GooglePlayPreload : ObjBase
{
    public GameObject loadingSign;
    public GameObject readySign;

    public Text textVersion;

    private string nextScene = "start";

    string expPath;
    string logtxt;

    private bool downloadStarted;

    // Use this for initialization
    void Start()
    {
        Debug.Log("---------- start: "+Time.time);

        if (textVersion != null) textVersion.text = ACCOUNT.version;

        if (Application.platform == RuntimePlatform.Android && GooglePlayDownloader.RunningOnAndroid())
        {
            Debug.Log("+++++++ Start preloading");

            Debug.Log("---->> GetExpansionFilePath="+GooglePlayDownloader.GetExpansionFilePath());
            Debug.Log("---->> GetMainOBBPath="+GooglePlayDownloader.GetMainOBBPath(expPath));
            Debug.Log("---->> GetPatchOBBPath="+GooglePlayDownloader.GetPatchOBBPath(expPath));

            SetSigns(false);
            preload();
        }
        else
        {
            Debug.Log("------ GooglePlayDownloader is required only on Android devices");
            Application.LoadLevel(nextScene);
        }
    }

    void SetSigns(bool loaded)
    {
        // loaded=true shows the ready sign and hides the loading sign.
        if (loadingSign != null) loadingSign.SetActive(!loaded);
        if (readySign != null) readySign.SetActive(loaded);
    }

    void preload()
    {
        expPath = GooglePlayDownloader.GetExpansionFilePath();
        // A null expansion path means external storage is unavailable, and the scene stays on the
        // loading sign.
        if (expPath != null)
        {
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            if (mainPath == null)
            {
                SetSigns(false);

                GooglePlayDownloader.FetchOBB();

                StartCoroutine(loadLevel());
            }
            else StartCoroutine(loadLevel());
        }
        else Debug.LogWarning("External storage is not available!");
    }

    protected IEnumerator loadLevel()
    {
        {
            string mainPath;
            do
            {
                yield return new WaitForSeconds(0.5f);
                    
                mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

                Debug.Log("waiting: expPath="+expPath+", mainPath="+mainPath);
            }
            while (mainPath == null);

            // Limits the file load to one run even if this coroutine starts more than once.
            if (!downloadStarted)
            {
                downloadStarted = true;

                string uri = "file://" + mainPath;

                Debug.Log("downloading: url=" + uri);

                WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
                yield return www;

                // On error the scene stays here without retrying.
                if (www.error != null)
                {
                    Debug.LogWarning("wwww error "+www.error);
                }
                else
                {
                    Debug.Log("--- DOWNLOAD COMPLETE ---");
                    SetSigns(true);
                    Application.LoadLevel(nextScene);
                }
            }
        }
    }
}
