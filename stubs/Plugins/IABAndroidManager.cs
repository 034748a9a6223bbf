// Stand-in for the IAB (in-app billing) Android plug-in: its manager object names itself "IABAndroidManager",
// lives across scenes, and on its next Update answers each purchase IABAndroid started by sending
// "purchase_complete" (product id) or "purchase_failed" to every object in the scene.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IABAndroidManager : MonoBehaviour
{
    public static IABAndroidManager instance { get; private set; }

    readonly List<KeyValuePair<string, bool>> m_pending = new List<KeyValuePair<string, bool>>(); // product id, paid

    void Awake()
    {
        gameObject.name = "IABAndroidManager";
        DontDestroyOnLoad(gameObject);
        instance = this;
    }

    public void answer_next_frame(string productId, bool paid) { m_pending.Add(new KeyValuePair<string, bool>(productId, paid)); }

    void Update()
    {
        if (m_pending.Count == 0) return;
        var answers = m_pending.ToArray();
        m_pending.Clear();
        foreach (var answer in answers)
        {
            foreach (GameObject go in Host.SceneObjects.ToArray())
            {
                if (!go) continue;
                if (answer.Value) go.SendMessage("purchase_complete", answer.Key, SendMessageOptions.DontRequireReceiver);
                else go.SendMessage("purchase_failed", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
