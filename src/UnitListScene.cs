/*
 * Runs the unit selection carousel. Awake builds one item per entry of DataManager.g_UnitData, 400
 * apart and named by unit id, and remembers the saved selection. Update watches which item
 * UICenterOnChild centres. On a change, it parses the item's name back into an id, refreshes the
 * name, price and start buttons through SelectUnit, shrinks and lowers the old item, and enlarges
 * and raises the new one. BuyUnit spends gold on the centred unit and opens the new-unit scene,
 * while CloseUnitList stores the chosen unit and leaves. m_SelectUser holds the chosen id and
 * m_SelectUnit its item object.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitListScene : MonoBehaviour
{
    public UILabel m_UnitCountLabel;
    public UILabel m_NameLabel;
    public Transform m_ItemRoot;
    public GameObject m_ItemObject;

    public GameObject m_GaneStartOn;
    public GameObject m_GaneStartOff;

    public UICenterOnChild m_CenteronChild;

    bool m_SelectBall = false;

    /// <summary>
    /// Keyed by item GameObject, so the object centred by UICenterOnChild can be looked up
    /// directly.
    /// </summary>
    public Dictionary<GameObject, UnitListItem> m_UnitList;

    public UILabel m_PriceLabel;

    private List<Unit> m_unit = new List<Unit>();
    private GameObject m_SelectUnit;

    private Transform m_tsStart;
    private string m_strCenter = string.Empty;
    private bool m_isInit = true;

    private int m_SelectUser;
    
    void Awake()
    {
        m_UnitList = new Dictionary<GameObject, UnitListItem>();
        int i = 0;
        foreach (KeyValuePair<int, STRUCT_UNITDATA> temp in DataManager.g_UnitData)
        {
            STRUCT_UNITDATA tdLocUnit = temp.Value;

            // Items are laid out along x at 400 per data entry; i advances even when creation
            // fails, which leaves a gap.
            GameObject unitItem = FN.CreateGameObject(m_ItemRoot, m_ItemObject, new Vector3(i*400, 0f, 0f), Vector3.zero);
            if (unitItem != null)
            {
                unitItem.name = string.Format("{0}", temp.Key);
                unitItem.SetActive(true);
                UnitListItem listItem = unitItem.GetComponent<UnitListItem>();

                GameObject unitobj = ResourcesManager.Load(string.Format("unit/{0}",tdLocUnit.obj));
                GameObject unitInfo = FN.CreateGameObject(unitItem.transform, unitobj, new Vector3(0f, 0f, 0f), Vector3.zero);

                Unit unit = unitInfo.GetComponent<Unit>();

                unit.UnitStop();
                unit.m_Trans.localScale = new Vector3(120f, 120f, 0f);
                m_unit.Add(unit);
                unit.SetTimeScale(1f);
                unitInfo.SetActive(true);

                m_UnitList.Add(unitItem, listItem);
                listItem.Init(temp.Key, unitInfo);

                if (SaveDataManager.m_UnitData.m_SelectUnit == temp.Key)
                {
                    // If no entry matches the saved selection, m_tsStart stays null, yet Update's
                    // first centring step reads it.
                    m_tsStart = unitItem.transform;
                }
            }
            i++;
        }
    }

    public void BuyUnit()
    {
        // Nothing can be bought until Update has centred an item.
        if (m_SelectUnit == null)
        {
            return;
        }

        // Purchases are refused for owned units and when gold is short, with no message shown
        // here.
        if (SaveDataManager.m_UnitData.IsMyUnit(m_SelectUser))
        {
            return;
        }


        STRUCT_UNITDATA tdMyUnit = new STRUCT_UNITDATA();
        DataManager.Inst().GetUnitData(m_SelectUser,ref tdMyUnit);
        if (SaveDataManager.m_UnitData.m_Gold < tdMyUnit.Price)
        {
            return;
        }

        // Shading is cleared at once, so the item looks owned when the list returns.
        m_UnitList[m_SelectUnit].SetMyUnit();

        SaveDataManager.m_UnitData.UseGold(tdMyUnit.Price);
        SaveDataManager.m_UnitData.AddUnit(m_SelectUser);
        SaveDataManager.Instance().SaveData();
        OptionScene.Instance().AutoSave();

        List<int> newUnit = new List<int>();
        newUnit.Add(m_SelectUser);

        // The list holds only the bought id, so the new-unit scene shows this one unit and then
        // returns to the unit list.
        GameManger.Instance().GoNewUnitScene();
        NewUnitScene.Inst().BuildNewUnit(newUnit, 2);


        // Running SelectUnit again switches the buttons to the owned state and recolours the price
        // against the reduced gold.
        SelectUnit(m_SelectUser);
    }

    public void PlayAnimation()
    {
        // Needs a centred item; the animation plays only because Update marked this item selected.
        m_UnitList[m_SelectUnit].SelectUnit();
    }

    void Update()
    {
        // The first time the carousel centres on something, it is moved to the saved unit unless it
        // is already there. After that m_isInit stays false.
        if (m_isInit)
        {
            if (m_CenteronChild.centeredObject != null)
            {
                m_isInit = false;
                if (!m_CenteronChild.centeredObject.name.Equals(m_tsStart.name))
                {
                    m_CenteronChild.CenterOn(m_tsStart );
                }
            }
        }

        if (m_CenteronChild.centeredObject != null)
        {
            if (!m_CenteronChild.centeredObject.name.Equals(m_strCenter))
            {
                m_strCenter = m_CenteronChild.centeredObject.name;
                // Item names are the unit ids written in Awake, so the name parses back to the id.
                int newSelectUnit = int.Parse(m_strCenter);
                SelectUnit(newSelectUnit);

                if (m_SelectUnit != null)
                {
                    // Restores the previous item's scale and drops its sorting depth before the
                    // new item is enlarged by half.
                    m_SelectUnit.transform.localScale = Vector3.one;
                    m_UnitList[m_SelectUnit].SetMyunit(false);
                }

                m_SelectUnit = m_CenteronChild.centeredObject;
                m_SelectUnit.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

                m_UnitList[m_SelectUnit].SetMyunit(true);
            }
        }
    }

    void SelectUnit(int unit)
    {
        m_SelectUser = unit;

        STRUCT_UNITDATA tdLocUnit = new STRUCT_UNITDATA();
        DataManager.Inst().GetUnitData(unit, ref tdLocUnit);

        m_NameLabel.text = Localization.Get(tdLocUnit.obj);

        if (SaveDataManager.m_UnitData.IsMyUnit(unit))
        {
            m_GaneStartOn.SetActive(true);
            m_GaneStartOff.SetActive(false);
        }
        else
        {
            m_GaneStartOn.SetActive(false);
            m_GaneStartOff.SetActive(true);
        }
        // The n0 format groups digits and shows no decimals, so 12500 shows as 12,500 in an
        // English culture.
        m_PriceLabel.text = tdLocUnit.Price.ToString("n0");
        // Red marks a price the player cannot pay now; gold equal to the price counts as
        // affordable.
        if (SaveDataManager.m_UnitData.m_Gold < tdLocUnit.Price)
        {
            m_PriceLabel.color = Color.red;
        }
        else
        {
            m_PriceLabel.color = Color.white;
        }
    }
    
    public void CloseUnitList()
    {
        for (int i = 0; i < m_unit.Count; i++)
        {
            // Doubles the animation speed of every listed unit on leaving; OnEnable sets it back
            // to 1.
            m_unit[i].SetTimeScale(2f);
        }

        STRUCT_UNITDATA tdLocUnit = new STRUCT_UNITDATA();
        DataManager.Inst().GetUnitData(m_SelectUser, ref tdLocUnit);

        GameManger.Instance().SetInitUser(m_SelectUser, tdLocUnit.obj);
        // The saved id is what the next Awake and OnEnable centre on.
        SaveDataManager.m_UnitData.m_SelectUnit = m_SelectUser;
        SaveDataManager.Instance().SaveData();
        GameManger.Instance().CloseUnitList();
    }

    void OnEnable()
    {
        // Clearing the last centred name makes Update treat the current centring as new and
        // reapply the selection.
        m_strCenter = string.Empty;
        int i = 0;
        foreach (KeyValuePair<int, STRUCT_UNITDATA> temp in DataManager.g_UnitData)
        {
            if (SaveDataManager.m_UnitData.IsMyUnit(temp.Key))
            {
                i++;
            }
        }

        foreach (KeyValuePair<GameObject, UnitListItem> temp in m_UnitList)
        {
            if (temp.Value.m_UnitType == SaveDataManager.m_UnitData.m_SelectUnit)
            {
                m_CenteronChild.CenterOn(temp.Value.gameObject.transform);
                SelectUnit(SaveDataManager.m_UnitData.m_SelectUnit);
            }
        }

        // Shows owned over total: with 3 of 10 units owned, the label reads 3/10.
        m_UnitCountLabel.text = string.Format("{0}/{1}", i, DataManager.g_UnitData.Count);
        for (int j = 0; j < m_unit.Count; j++)
        {
            m_unit[j].SetTimeScale(1f);
        }
    }
}
