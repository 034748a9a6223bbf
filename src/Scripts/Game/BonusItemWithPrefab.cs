/*
 * Creates new scene instances from a serialized list of bonus prefabs, each tagged with a bonus
 * type. Each method instantiates a copy of a stored prefab, and entries with no prefab set are
 * skipped. Lookups go by position, by first matching type, or across the whole list, and find
 * nothing as null.
 */
using UnityEngine;

public class BonusItemWithPrefab : BonusItem {
    public enum BonusPrefabTypes
    {
        BP_BOMB,
        BP_MULTICLAW,
        BP_SIZE,
    }

    [System.Serializable]
    private class BonusPrefabContainer {
        public BonusPrefabTypes m_type;
        public GameObject m_prefab;

    }

    /// <summary>
    /// Set in the inspector; order matters because the first-object and index-based methods read
    /// entries by position.
    /// </summary>
    [SerializeField] BonusPrefabContainer[] m_bonus_prefabs = new BonusPrefabContainer[1];

    public GameObject instantiate_first_object()
    {
        if (m_bonus_prefabs.Length > 0 && m_bonus_prefabs[0].m_prefab) {
            return (GameObject)Instantiate(m_bonus_prefabs[0].m_prefab);
        }
        return null;
    }

    public GameObject instantiate_object(int index)
    {
        // An index at or past the array length returns null instead of throwing.
        if (m_bonus_prefabs.Length > index && m_bonus_prefabs[index].m_prefab) {
            return (GameObject)Instantiate(m_bonus_prefabs[index].m_prefab);
        }
        return null;
    }

    public GameObject instantiate_object(BonusPrefabTypes bonus_prefab_type)
    {
        // Only the first entry of the requested type that has a prefab is instantiated; later
        // entries of that type are ignored.
        foreach (BonusPrefabContainer container in m_bonus_prefabs) {
            if (container.m_type == bonus_prefab_type && container.m_prefab) {
                return (GameObject)Instantiate(container.m_prefab);
            }
        }
        return null;
    }

    public GameObject[] instantiate_all_objects()
    {
        if (m_bonus_prefabs.Length > 0) {
            // Slots stay aligned with the configured list, so three entries with the middle prefab
            // unset give [clone, null, clone].
            GameObject[] ret = new GameObject[m_bonus_prefabs.Length];
            for (int i = 0; i < m_bonus_prefabs.Length; ++i) {
                if (m_bonus_prefabs[i].m_prefab)
                    ret[i] = (GameObject)Instantiate(m_bonus_prefabs[i].m_prefab);
            }
            return ret;
        }
        return null;
    }

    public GameObject[] instantiate_all_objects_with_type(BonusPrefabTypes bonus_prefab_type)
    {
        // An empty list returns null, not an empty array.
        if (m_bonus_prefabs.Length > 0) {
            // The first pass counts matches so the result has no empty slots; the second fills it,
            // stopping once j reaches that count.
            int total_valid_prefabs = 0;
            for (int i = 0; i < m_bonus_prefabs.Length; ++i) {
                if (m_bonus_prefabs[i].m_type == bonus_prefab_type && m_bonus_prefabs[i].m_prefab)
                    ++total_valid_prefabs;
            }

            GameObject[] ret = new GameObject[total_valid_prefabs];
            for (int i = 0, j = 0; i < m_bonus_prefabs.Length && j < total_valid_prefabs; ++i) {
                if (m_bonus_prefabs[i].m_type == bonus_prefab_type && m_bonus_prefabs[i].m_prefab)
                    ret[j++] = (GameObject)Instantiate(m_bonus_prefabs[i].m_prefab);
            }
            return ret;
        }
        return null;
    }
}
