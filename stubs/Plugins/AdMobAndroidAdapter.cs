// Stand-in for the AdMob Android plug-in: no ad is fetched or shown; the object names itself "AdMobAndroidManager",
// lives across scenes and keeps whether its banner is created, hidden or permanently removed.
using UnityEngine;

public class AdMobAndroidAdapter : MonoBehaviour
{
    public bool banner_created { get; private set; }
    public bool banner_hidden { get; private set; }
    public bool ads_removed { get; private set; }

    void Awake()
    {
        gameObject.name = "AdMobAndroidManager";
        DontDestroyOnLoad(gameObject);
    }

    public void create_banner()
    {
        if (ads_removed) return;
        banner_created = true;
        banner_hidden = false;
    }

    public void hide_banner(bool hide) { banner_hidden = hide; }

    public void permanently_remove_ads()
    {
        ads_removed = true;
        banner_created = false;
    }
}
