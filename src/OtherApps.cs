/*
 * Fetches a catalogue of other apps as XML, keeps a local copy and downloads each app's icon, then
 * hands the catalogue and icons to a callback. A single static instance serves GetApps, which
 * returns results under an hour old by Time.time at once and otherwise calls Load to download or
 * read the saved catalogue. Downloads run as coroutines on the ROOT component, and each icon
 * finishes through onLoadTextureComplete, which fires the callback once every slot is filled.
 * Failed downloads fall back to the local catalogue and the icons saved beside it.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;

public class OtherApps : XMLStoreClass
{
    private static string fileNameLocal = "other-apps.xml";
    private static string fileNameUrl = "other-apps.xml";
    private static string urlPrefix = "http://www.games-catalog.example/other-apps/";
    private const float MAX_URL_DELAY = 3600;
    /// <summary>
    /// Time.time of the last completed load, -1 until one completes; it survives ClearApps, so a
    /// new instance within the hour reads the local catalogue and saved icons instead of
    /// downloading.
    /// </summary>
    private static float lastURLTime = -1;
    private static OtherApps otherApps = null;
    private RecordApps recordApps;
    private Texture[] iconTextures;
    /// <summary>
    /// Only one callback is kept; a Load started before the previous one completes replaces it.
    /// </summary>
    private System.Action<RecordApps, Texture[]> onComplete;
    private bool ready = false;
    private int count = 0;
    
    public static void GetApps (System.Action<RecordApps, Texture[]> onComplete)
    {
        if (otherApps==null)
        {
            otherApps = new OtherApps();
        }
        // Cached results are returned only when ready and stamped within MAX_URL_DELAY seconds,
        // one hour.
        if (otherApps.IsReady() && lastURLTime>0 && Time.time-lastURLTime<MAX_URL_DELAY)
        {
            onComplete(otherApps.getApps(), otherApps.getTextures());
        }
        else
        {
            otherApps.Load(onComplete);
        }
    }
    
    public static void ClearApps ()
    {
        otherApps = null;
    }
    
    public bool IsReady ()
    {
        return ready;
    }
    
    public RecordApps getApps ()
    {
        return recordApps;
    }
    
    public Texture[] getTextures ()
    {
        return iconTextures;
    }

    public void Load (System.Action<RecordApps, Texture[]> onComplete)
    {
        this.onComplete = onComplete;
        // Downloads when nothing was loaded yet or the last load is over an hour old; otherwise
        // the saved catalogue is used.
        if (lastURLTime<0 || Time.time-lastURLTime>MAX_URL_DELAY)
        {
            loadFromURL();
        }
        else
        {
            recordApps = loadFromLocal();
            LoadIcons();
        }
    }
    
    private void loadFromURL ()
    {
		ObjBase.initROOT();
		// Runs as a coroutine on the ROOT component set up by initROOT.
		ObjBase.Root.GetComponent<ROOT>().StartCoroutine(doLoadFromUrl());
	}
	
	private IEnumerator doLoadFromUrl ()
	{
		WWW www = new WWW(urlPrefix+fileNameUrl);
		yield return www;
		if (www.error == null)
		{
			System.Type t = typeof(RecordApps);
			System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(t);
			// The text is re-encoded as UTF-8 and read with DTDs ignored and no resolver, so no
			// external resources are fetched while parsing.
			byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(www.text);
	    	Stream s = new MemoryStream(byteArray);
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			XmlReader reader = XmlReader.Create(s, settings);
			object res = null;
			// A body that is not the catalogue counts as a failed download.
			try
			{
				res = x.Deserialize(reader);
			}
			catch (System.InvalidOperationException)
			{
			}
			reader.Close();
			s.Close();
            Debug.Log("www: "+www.text);
            Debug.Log("res: "+(RecordApps)res);
			// res stays null when parsing threw, and onLoadFromUrlComplete then uses the local
			// catalogue.
			onLoadFromUrlComplete((RecordApps)res);
		}
		else
		{
			onLoadFromUrlComplete(null);
		}
	}
    
    private RecordApps loadFromLocal ()
    {
        // With no saved file, a catalogue built from RecordApps.appsLocal is saved and used.
        RecordApps record = (RecordApps)LoadFromXml(typeof(RecordApps), fileNameLocal);
        if (record==null)
        {
            record = new RecordApps();
            record.apps = RecordApps.appsLocal;
            save(record);
        }
        return record;
    }
	
	private void onLoadFromUrlComplete (RecordApps apps)
	{
		if (apps==null)
		{
			apps = loadFromLocal ();
		}
		this.recordApps = apps;
		LoadIcons();
	}
	
	private void LoadIcons ()
	{
        count = 0;
        // One slot per app, with count tracking the filled slots; with no apps no texture
        // completes and the callback is not called.
        iconTextures = new Texture[recordApps.apps.Length];
        for (int i = 0; i<recordApps.apps.Length; i++)
        {
            string url = recordApps.apps[i].icon_url;
			// Icon addresses without a scheme are taken relative to urlPrefix.
			if (!url.Contains("http://") && !url.Contains("https://")) url = urlPrefix+url;
            LoadTexture (url, i);
        }
	}
    
    private void LoadTexture (string fileName, int index)
	{
        Texture tex = LoadTextureFromLocal(getIconFileName(index));
        // A saved icon is reused only inside the one-hour window; a null file name finds no file,
        // so such icons are always downloaded.
        if (tex!=null && lastURLTime>0 && Time.time-lastURLTime<MAX_URL_DELAY)
        {
            onLoadTextureComplete (tex, index);
        }
        else
        {
            ObjBase.initROOT();
            ObjBase.Root.GetComponent<ROOT>().StartCoroutine(doLoadTextureFromUrl(fileName, index));
        }
	}
	
	private IEnumerator doLoadTextureFromUrl (string url, int index)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null && www.text!=null)
		{
			onLoadTextureFromUrlComplete(www.texture, index);
		}
		else
		{
			onLoadTextureFromUrlComplete(null, index);
		}
	}
	
    private void onLoadTextureFromUrlComplete (Texture tex, int index)
    {
        string fileName = getIconFileName(index);
        // A downloaded icon is saved when its local name is allowed; a failed download falls back
        // to the saved file whatever its age, and may yield null.
        if (tex!=null)
        {
            if (fileName!=null) SaveTexture (fileName, tex);
        }
        else
        {
            tex = LoadTextureFromLocal (fileName);
        }
        onLoadTextureComplete(tex, index);
    }
    
    private void onLoadTextureComplete (Texture tex, int index)
    {
        // Completions arrive in any order; the guard ignores any beyond the slot count.
        if (count<iconTextures.Length)
        {
            iconTextures[index] = tex;
            count++;
            if (count>=iconTextures.Length)
            {
                // When the last slot fills, the catalogue is saved, the callback fires and
                // lastURLTime is stamped, even if the data came from the local fallback.
                ready = true;
                save (recordApps);
                onComplete(recordApps, iconTextures);
                lastURLTime = Time.time;
            }
        }
    }
    
    private string getIconFileName (int index)
    {
        string basePath = getPath();
        // The icon URL names a file in the storage folder, each character that a file name cannot
        // hold (such as '/') made '_'; paths that resolve outside the folder give null, and nothing
        // is saved for them.
        string fileName = basePath+string.Join("_", recordApps.apps[index].icon_url.Split(Path.GetInvalidFileNameChars()))+".png";
        try
        {
            // With an empty base path the working directory plus a separator is the prefix.
            // Example: an icon url icons/a.png becomes icons_a.png.png in the base path.
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            if (string.IsNullOrEmpty(basePath)) baseFull += Path.DirectorySeparatorChar;
            string fileFull = Path.GetFullPath(fileName);
            if (!fileFull.StartsWith(baseFull, System.StringComparison.Ordinal)) return null;
        }
        catch (System.Exception)
        {
            return null;
        }
        return fileName;
    }
    
    private void SaveTexture (string fileName, Texture tex)
    {
        byte[] bytes = ((Texture2D)tex).EncodeToPNG();
        File.WriteAllBytes(fileName, bytes);
    }
    
    private Texture LoadTextureFromLocal (string fileName)
    {
        if (File.Exists(fileName))
        {
            Debug.Log("LoadTextureFromLocal: "+fileName);
            byte[] bytes = File.ReadAllBytes(fileName);
            // The 128x128 size is a placeholder; LoadImage resizes the texture to the decoded
            // image.
            Texture2D tex = new Texture2D(128, 128, TextureFormat.ARGB32, false);
            tex.LoadImage(bytes);
            return tex;
        }
        return null;
    }
    
    private void save (RecordApps record)
    {
        SaveToXml(record, fileNameLocal);
    }
}
