using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Window/PROJECT_M MAPEDIT")]
[ExecuteInEditMode]
public class EditTileData : MonoBehaviour
{
    /// <summary>
    /// Values are the block codes stored in the save map. ChangeTileObject loads the Resources
    /// prefab named after the member, e.g. "Block_12".
    /// </summary>
    public enum eT_BlockData
    {
        Block_1 = 1,
        Block_2 = 2,
        Block_11 = 11,
        Block_12 = 12,
        Block_21 = 21,
        Block_22 = 22,
        Block_31 = 31,
        Block_32 = 32,
        Block_41 = 41,
        Block_100 = 100,
        Max = 101,
    }

    private LoadMapData m_Loadmap;
    private Dictionary<eT_BlockData, GameObject> objectList = new Dictionary<eT_BlockData, GameObject>();


    public eT_BlockData TileData = eT_BlockData.Block_1;
    private eT_BlockData m_SelectData = eT_BlockData.Block_1;
    private Transform m_Trans;
    private GameObject m_obj;
    private int m_line;
    private int m_index;

    // Use this for initialization
    void Start()
    {
        m_Trans = transform;
        ChangeTileObject();
    }

    // Update is called once per frame
    void Update()
    {
        // Runs in edit mode too, so changing TileData in the inspector rebuilds the tile on the
        // next frame.
        if(m_SelectData != TileData)
        {
            ChangeTileObject();
        }
    }

    /// <summary>
    /// Call this before TileData is set, because ChangeTileObject uses m_Loadmap and the line and
    /// index stored here.
    /// </summary>
    public void Init(int line,int idx)
    {
        if(m_Loadmap == null)
        {
            m_Loadmap = GameObject.Find("LoadMapData").GetComponent<LoadMapData>();
            m_Loadmap.Init();
        }

        m_line  = line;
        m_index = idx;
    }

    private void ChangeTileObject()
    {
        if(m_obj != null)
        {
            FN.DestroyObject(m_obj);
        }

        m_SelectData = TileData;

        GameObject tile = null;

        if (!objectList.ContainsKey(m_SelectData))
        {
            tile = (GameObject)Resources.Load(m_SelectData.ToString());
        }
        else
        {
            tile = objectList[m_SelectData];
        }

        m_obj = FN.CreateGameObject(m_Trans, tile, Vector3.zero, Vector3.zero);

        // Only a tile given its line by Init, on a line already in the save map, takes the new
        // code. The write goes to memory, and the file is saved separately.
        if(m_Loadmap != null && m_Loadmap.m_SaveBlockMap.ContainsKey(m_line))
        {
            m_Loadmap.m_SaveBlockMap[m_line].nBlock[m_index] = (int)m_SelectData;
            m_Loadmap.SaveMapData(m_line, m_Loadmap.m_SaveBlockMap[m_line].nBlock);    //데이터만 바로바로 갱신한다.(저장은 따로 관리)
        }
    }
}
