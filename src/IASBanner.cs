/*
 * Puts one IAS ad texture on this object's RawImage once IAS_Manager reports the matching set
 * (backscreen or main) ready. Awake hides the image, and Update polls until it can be filled.
 * MouseDown logs the click to two analytics sinks and opens the ad URL.
 */
using UnityEngine;
using UnityEngine.UI;

public class IASBanner : MonoBehaviour
{
    public bool IsBackscreen;
    public int Id;

    RawImage _texture;
    bool _loaded;

	private void Awake()
	{
        _texture = GetComponent<RawImage>();
        _texture.enabled = false;
	}
    
    void OnEnable()
    {
        // Resetting on each enable makes Update fetch the texture again, so it reflects the
        // manager's current ad for Id.
        _loaded = false;
    }

	private void Update()
	{
        if (_loaded == false)
        {
            if ((IsBackscreen && IAS_Manager.Instance.Backscreen_IASReady) ||
                (!IsBackscreen && IAS_Manager.Instance.Main_IASReady))
            {
                _texture.texture = IAS_Manager.Instance.GetAdTexture(Id, IsBackscreen);
                if (_texture.GetComponent<BoxCollider>() == null)
                    _texture.gameObject.AddComponent<BoxCollider>();
                _texture.enabled = true;
                _loaded = true;
            }
        }
	}

    public void MouseDown()
    {
        // Clicks are ignored until the matching set is ready, the same check Update uses before
        // showing the texture.
        if ((IsBackscreen && !IAS_Manager.Instance.Backscreen_IASReady) ||
            (!IsBackscreen && !IAS_Manager.Instance.Main_IASReady))
            return;

        var Url = IAS_Manager.Instance.GetAdURL(Id, IsBackscreen);

        GoogleAnalytics.Instance.LogEvent("IAS Click", (IsBackscreen ? "backscreen" : "main") + "  URL  " + Url);
        IAS_Manager.Instance.IAS_Log.LogEvent(
            "IAS Clicks",
            IAS_Manager.Instance.BundleID + " " + (IsBackscreen ? "(backscreen)" : "(main)"),
            Url.Replace("https://play.google.com/store/apps/details?id=", string.Empty),
            0);


        // An empty URL opens nothing, but the click has already been logged above.
        if (Url != string.Empty)
            Application.OpenURL(Url);
    }
}
