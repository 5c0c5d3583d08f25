/*
 * Shows and hides the stage selection page and builds its grid of StageItem buttons once. A stage
 * is started either from an item or from the highest unlocked stage.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageStartManager : MonoBehaviour
{
    static StageStartManager _Instance = null;

    public UILabel m_AllStarCount;
    public GameObject m_StageItemPage;
    public UIPanel m_StagePanel;

    public GameObject m_StageItem;
    UIScrollBar m_StageItemScrollBar;
    List<StageItem> m_StageList = new List<StageItem>();


    #region 싱글톤 처리

    public static StageStartManager Instance()
    {
        return _Instance;
    }

    void Awake()
    {
        _Instance = this;
        
        // The page starts hidden.
        CloseStageList();
    }

    public void CloseStageList()
    {
        m_StageItemPage.SetActive(false);
    }
    #endregion

    // Update is called once per frame
    void Update()
    {

    }


    public void ShowStageitem()
    {
        m_StageItemPage.SetActive(true);

        // The total possible is three stars per stage.
        string allstarcount = string.Format("{0} / {1}", SaveDataManager.m_UnitData.m_SaveStar, Global.MAX_STAGE * 3);
        m_AllStarCount.text = allstarcount;

        int iTotCount = Global.MAX_STAGE;

        // Items are created only on the first show; later shows reuse them.
        if( m_StageList.Count == 0 )
        {
            GameObject obj;
            Transform parent = m_StagePanel.transform;
            int iCount = 0;

            Vector3 pos = new Vector3(-250, 400, 0.0f);
            float flist = 125;
            float ftitle = 120;
            Vector3 startpos = pos;
            for (int igenindex = 1; igenindex <= iTotCount; igenindex++)
            {
                obj = Instantiate(m_StageItem, pos, Quaternion.identity) as GameObject;
                // Lays items out in five columns 125 apart and rows 120 apart, starting from
                // (-250, 400). The 7th item (iCount 6) goes to x = -250 + 125 = -125 and y = 400 -
                // 120 = 280. The position passed to Instantiate is replaced by localPosition after
                // parenting.
                pos.x = startpos.x + (iCount % 5) * flist;
                pos.y = startpos.y - (iCount / 5) * ftitle;

                obj.transform.parent = parent;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = pos;

                StageItem iItem = obj.GetComponent<StageItem>();
                iItem.InitData(igenindex);
                m_StageList.Add(iItem);

                iCount++;
            }
        }


        UIScrollView scrollView = m_StagePanel.GetComponent<UIScrollView>();
        if (scrollView != null)
            scrollView.ResetPosition();

        
        // The scroll bar is looked up on the panel object and cached once found.
        if (m_StageItemScrollBar == null)
            m_StageItemScrollBar = m_StagePanel.GetComponent<UIScrollBar>();

        if (m_StageItemScrollBar != null)
        {
            int iMaxStage = SaveDataManager.m_UnitData.m_MaxStage;

            // Below stage 15 the list stays at value 0. Otherwise the value is the unlocked
            // fraction, capped at 1; for example, stage 30 of 60 gives 0.5.
            if (iMaxStage < 15)
            {
                m_StageItemScrollBar.value = 0;

            }
            else
            {
                float scrollvalue = (float)iMaxStage / iTotCount;
                if (1 < scrollvalue)
                    scrollvalue = 1;
                m_StageItemScrollBar.value = scrollvalue;
            }
                
        }

    }

    /// <summary>
    /// Skips the list and jumps straight to the highest unlocked stage.
    /// </summary>
    public void GameStart()
    {
        CloseStageList();
        Global.Instance.m_SelectStage = SaveDataManager.m_UnitData.m_MaxStage;
        GameManger.Instance().ChangeStage(SaveDataManager.m_UnitData.m_MaxStage);
    }
}
