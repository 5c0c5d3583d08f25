/*
 * Caches assets loaded from Unity's Resources folders in static dictionaries keyed by the
 * requested path, so repeated requests return the same object without reloading. Each loader
 * checks its cache first; otherwise it loads the asset and stores the result. The caches are
 * static, so they work without calling Inst, which only creates a persistent host object.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourcesManager : MonoBehaviour
{
    #region STATIC
    static ResourcesManager m_Instance = null;
    static Dictionary<string, GameObject> m_ObjectList = new Dictionary<string, GameObject>();
    static Dictionary<string, Sprite> m_SpritetList = new Dictionary<string, Sprite>();
    static Dictionary<string, Texture> m_TexturetList = new Dictionary<string, Texture>();
    static Dictionary<string, Object[]> m_LoadAll = new Dictionary<string, Object[]>();
    #endregion
    /// <summary>
    /// Lazily creates a GameObject carrying this component and keeps it across scene loads.
    /// </summary>
    public static ResourcesManager Inst()
    {
        if (m_Instance == null)
        {
            GameObject objReses = new GameObject();
            objReses.name = "ResourcesManager";
            m_Instance = objReses.AddComponent<ResourcesManager>();
            DontDestroyOnLoad(m_Instance);
        }
        return m_Instance;
    }
    public static GameObject Load(string _objName)
    {
        if (m_ObjectList.ContainsKey(_objName))
            return m_ObjectList[_objName];

        GameObject obj = Resources.Load(_objName) as GameObject;
        // A path that loads nothing is cached as null as well, so later calls return null without
        // retrying.
        m_ObjectList.Add(_objName, obj);

        return obj;
    }

    /// <summary>
    /// Lists the objects under a folder, caching the raw array per folder and registering each
    /// object in the single-object cache as folder/name. Only objects not yet registered are
    /// returned, so a second call with the same path returns an empty list. For example, after
    /// LoadAll("P") registers P/A, Load("P/A") is served from the cache.
    /// </summary>
    public static List<GameObject> LoadAll(string _path)
    {
        List<GameObject> objlist = new List<GameObject>();

        Object[] objs = null;

        if (m_LoadAll.ContainsKey(_path) == false)
        {
            objs = Resources.LoadAll(_path, typeof(GameObject));
            m_LoadAll.Add(_path, objs);
        }
        else
        {
            objs = m_LoadAll[_path];
        }

        foreach (GameObject obj in objs)
        {
            string fullPath = string.Format("{0}/{1}", _path, obj.name);
            if (m_ObjectList.ContainsKey(fullPath))
                continue;

            m_ObjectList.Add(fullPath, obj);
            objlist.Add(obj);
        }

        return objlist;
    }

    public static Sprite LoadSprite(string _objName)
    {
        if (m_SpritetList.ContainsKey(_objName))
            return m_SpritetList[_objName];

        Sprite pSprite = Resources.Load<Sprite>(_objName);
        m_SpritetList.Add(_objName, pSprite);

        return pSprite;
    }

    public static Texture LoadTexture(string _objName)
    {
        if (m_TexturetList.ContainsKey(_objName))
            return m_TexturetList[_objName];

        Texture texture = Resources.Load<Texture>(_objName);
        m_TexturetList.Add(_objName, texture);

        return texture;
    }
}
