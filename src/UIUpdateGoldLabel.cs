/*
 * Shows SaveDataManager.m_UnitData.m_Gold in the attached UILabel with group separators ("n0", so
 * 12345 becomes "12,345" in a comma culture). It rewrites the text only when the value changes,
 * and without a UILabel the object deactivates itself.
 */
using UnityEngine;

public class UIUpdateGoldLabel : MonoBehaviour 
{
    private UILabel m_Label = null;
    private int updaetnCoin = 0;    //업데이트가 되었는지 체크용

	// Use this for initialization
	void Start () 
    {
        m_Label = GetComponent<UILabel>();
        if(m_Label == null)
        {
            gameObject.SetActive(false);
            return;
        }
        m_Label.text = SaveDataManager.m_UnitData.m_Gold.ToString("n0");
        updaetnCoin = SaveDataManager.m_UnitData.m_Gold;
    } 
	
	// Update is called once per frame
	void Update () 
    {
        if (updaetnCoin != SaveDataManager.m_UnitData.m_Gold)
        {
            m_Label.text = SaveDataManager.m_UnitData.m_Gold.ToString("n0");
            updaetnCoin = SaveDataManager.m_UnitData.m_Gold;
        }
	}
}
