/*
 * Shows newly gained units one at a time. BuildNewUnit takes a queue of unit ids. Each
 * BuildNextUnit call replaces the displayed unit with the next id and removes that id from the
 * queue, and an empty queue sends the game back to the unit list. The displayed unit is a prefab
 * loaded by the id's obj name, frozen with UnitStop, scaled and handed to a UnitListItem, and its
 * localized name is then refreshed. Update separately keeps m_UnitEffect scaled to the effect
 * widget's current size.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Spine;

public class NewUnitScene : MonoBehaviour
{
    public GameObject m_UnitEffect;
    public UILocalize m_UnitName;
    public Transform m_ItemRoot;
    public GameObject m_ItemObject;

    public UIWidget m_EffectWidget;

    private GameObject m_NewUnitObject;

    List<int> m_UnitList;

    /// <summary>
    /// Last widget size applied to the effect; Update rescales only when the widget differs from
    /// it.
    /// </summary>
    public Vector2 m_screeen;
    /// <summary>
    /// Set in Awake, so Inst returns null until a NewUnitScene has woken.
    /// </summary>
    static NewUnitScene m_Instance;

    int m_MoveScene;

    public static NewUnitScene Inst()
    {
        return m_Instance;
    }

    void Awake()
    {
        m_Instance = this;
        m_screeen = new Vector3(m_EffectWidget.width, m_EffectWidget.height);
    }

    void Start()
    {
        if (m_UnitList == null)
        {
            m_UnitList = new List<int>();
        }
    }

    void Update()
    {
        if (m_screeen.x != m_EffectWidget.width || m_screeen.y != m_EffectWidget.height)
        {
            // Scale is relative to a 720x1280 base at 100; width and height are ints, so this is
            // integer division: width 1080 gives 150 and width 1000 gives 138.
            float x = m_EffectWidget.width * 100 / 720;
            float y = m_EffectWidget.height * 100 / 1280;
            m_UnitEffect.transform.localScale = new Vector3(x, y, 100f);
            m_screeen = new Vector3(m_EffectWidget.width, m_EffectWidget.height);
        }
    }

    void OnEnable()
    {
    }

    public void BuildNewUnit(List<int> unitlist, int _MoveScene)
    {
        m_UnitList = unitlist;

        BuildNextUnit();

        m_MoveScene = _MoveScene;
    }

    public void BuildNextUnit()
    {
        // Requires m_UnitList to have been set by BuildNewUnit or Start.
        if (m_UnitList.Count == 0)
        {
            GameManger.Instance().GoUnitList();
            return;
        }

        if (m_NewUnitObject != null)
        {
            DestroyObject(m_NewUnitObject);
            m_NewUnitObject = null;
        }

        int unitType = m_UnitList[0];
        STRUCT_UNITDATA tdLocUnit = new STRUCT_UNITDATA();
        DataManager.Inst().GetUnitData(unitType, ref tdLocUnit);

        m_NewUnitObject = FN.CreateGameObject(m_ItemRoot, m_ItemObject, Vector3.zero, Vector3.zero);
        if (m_NewUnitObject != null)
        {
            m_NewUnitObject.name = string.Format("{0}", unitType);
            m_NewUnitObject.SetActive(true);
            UnitListItem unitItem = m_NewUnitObject.GetComponent<UnitListItem>();

            GameObject unitObjcet = ResourcesManager.Load(string.Format("unit/{0}", tdLocUnit.obj));
            GameObject unitInfo = FN.CreateGameObject(m_NewUnitObject.transform, unitObjcet, new Vector3(0f,0f,0f), Vector3.zero);

            Unit unit = unitInfo.GetComponent<Unit>();

            unit.UnitStop();
            unit.m_Trans.localScale = new Vector3(80f, 80f, 0f);
            unitItem.Init(unitType, unitInfo);
            unitInfo.SetActive(true);

            m_UnitName.key = tdLocUnit.obj;
            m_UnitName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
        }
        // Remove drops the first occurrence of this id, which is the entry just read from index 0,
        // so each call consumes one queue entry even when no object was created.
        m_UnitList.Remove(unitType);
    }
}
