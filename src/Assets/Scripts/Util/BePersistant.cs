/*
 * Keeps the object this component is on alive across scene loads.
 */
using UnityEngine;

public class BePersistant : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
