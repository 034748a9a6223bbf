/*
 * Pairs one GameObject with the Change entries that AndroidResizeManager applies to its transform
 * when the aspect matches.
 */
using UnityEngine;

public class AndroidResizeItem : MonoBehaviour
{
    [SerializeField] GameObject m_game_object;

    [SerializeField] Change[] m_change_list;

    public GameObject get_game_object()
    {
        return m_game_object;
    }

    public Change[] get_change_list()
    {
        return m_change_list;
    }
}
