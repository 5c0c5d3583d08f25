/*
 * A stage button in the stage list. It shows the stage number, whether the stage is locked, and
 * the stars earned as read from SaveDataManager, and it starts the stage when clicked if unlocked.
 */
using UnityEngine;

public class StageItem : MonoBehaviour
{
    public GameObject m_StageOn;
    public GameObject m_StageOff;
    public UILabel m_ItemTitleLabel;
    public GameObject[] m_StartObj;

    bool m_StageOpen;

    public GameObject m_SfxNextObj;

    /// <summary>
    /// Stays -1 until InitData runs, so OnEnable skips the refresh before the item has a stage.
    /// </summary>
    int m_nStageNO = -1;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitData(int stageNo)
    {
        m_ItemTitleLabel.text = string.Format("{0}", stageNo);

        m_nStageNO = stageNo;

        DataUpdate();
    }

    void DataUpdate()
    {
        int iStar = SaveDataManager.Instance().GetStageStar(m_nStageNO);

        m_SfxNextObj.SetActive(false);

        // A negative value means the stage has no entry in the save data and is locked.
        if (iStar < 0 )
        {
            m_StageOn.SetActive(false);
            m_StageOff.SetActive(true);

            m_StageOpen = false;

            m_SfxNextObj.SetActive(false);
        }
        else
        {
            m_StageOn.SetActive(true);
            m_StageOff.SetActive(false);

            // Shows the first iStar of the three star objects; 2 stars turns on indices 0 and 1
            // and hides index 2. m_StartObj needs at least three entries.
            for( int i = 0; i < 3; i++)
            {
                if ( i < iStar)
                    m_StartObj[i].SetActive(true);
                else
                    m_StartObj[i].SetActive(false);
            }
            m_StageOpen = true;

            // Only the highest unlocked stage gets the next-stage effect.
            if( SaveDataManager.m_UnitData.m_MaxStage == m_nStageNO)
            {
                m_SfxNextObj.SetActive(true);
            }
        }
    }

    private void OnEnable()
    {
        if( m_nStageNO != -1 )
        {
            DataUpdate();
        }
    }

    /// <summary>
    /// NGUI sends OnClick to the clicked object; locked stages ignore it.
    /// </summary>
    void OnClick()
    {
        if (!m_StageOpen)
            return;


        StageStartManager.Instance().CloseStageList();

        Global.Instance.m_SelectStage = m_nStageNO;
        GameManger.Instance().ChangeStage( m_nStageNO );
    }
}
