// Stand-in for the Tapjoy (offer wall) Android plug-in: the object names itself "TapjoyAndroidManager" and lives
// across scenes; show_tapjoy opens no offer wall, it only counts the calls.
using UnityEngine;

public class TapjoyAndroidManager : MonoBehaviour
{
    public int show_count { get; private set; }

    void Awake()
    {
        gameObject.name = "TapjoyAndroidManager";
        DontDestroyOnLoad(gameObject);
    }

    public void show_tapjoy() { show_count++; }
}
