// Stand-in for the Flurry (analytics) Android plug-in: the object the game instantiates ("Flurry(Clone)") lives
// across scenes and reports nothing.
using UnityEngine;

public class Flurry : MonoBehaviour
{
    void Awake() { DontDestroyOnLoad(gameObject); }
}
