/*
 * Controls one unit's physics and looks. Awake gives every child mesh its own copies of its
 * materials, so the colour changes in AttackMode affect this unit alone. UnitStop and UnitStart
 * toggle kinematic physics together with the object's active state, and ReStart also clears the
 * trail and sets a new colour pair. Each handled collision, at most one per 0.1 seconds, bounces
 * the unit upward, plays a squash tween and a run-then-idle animation, and reports the hit to
 * GameManger.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using System.Collections.Generic;

public class Unit : MonoBehaviour
{
    public SkeletonAnimation m_SpineAnimation;
    public Transform m_Trans;
    public Transform m_UnitTrans;
    public Rigidbody m_rigidbody;
    public TrailRenderer m_Trail;
    public GameObject m_SfxAttack;
    public List<Material> m_matList;

    public TweenScale m_TweenScle;
    float m_LastCollisionEnterTime;

    Color m_ColorNormal = Color.yellow;
    Color m_ColorAttack = Color.white;

    void Awake()
    {
        m_matList = new List<Material>();
        MeshRenderer[] renderers = this.gameObject.GetComponentsInChildren<MeshRenderer>();

        for (int i = 0; i < renderers.Length; ++i)
        {
            Material[] newMat = new Material[renderers[i].materials.Length];

            for (int j = 0; j < renderers[i].materials.Length; ++j)
            {
                // Copying each material before assigning the array back keeps colour changes off
                // the materials other units share.
                newMat[j] = new Material(renderers[i].materials[j]);
                m_matList.Add(newMat[j]);
            }

            renderers[i].materials = newMat;
        }


        for (int i = 0; i < m_matList.Count; ++i)
        {
            m_matList[i].SetColor("_Color", m_ColorNormal);
        }

        m_rigidbody = this.gameObject.GetComponent<Rigidbody>();
        m_Trans = this.transform;
    }
    
    void Start()
    {

    }

    public void UnitStart()
    {
        m_rigidbody.isKinematic = false;
        this.gameObject.SetActive(true);
    }

    public void UnitStop()
    {
        m_rigidbody.isKinematic = true;
        this.gameObject.SetActive(false);
    }

    public void SetTimeScale(float time)
    {
        m_SpineAnimation.timeScale = time;
    }

    void OnCollisionEnter(Collision coll)
    {
        // m_LastCollisionEnterTime holds the earliest time the next hit may count, so contacts
        // within 0.1 seconds of a handled hit are ignored.
        if (m_LastCollisionEnterTime > Time.time)
        {
            return;
        }

        m_LastCollisionEnterTime = Time.time + 0.1f;

        // Velocity is replaced rather than added to, so every handled hit gives the same upward
        // speed of 17.5 whatever the fall speed.
        m_rigidbody.velocity = new Vector3(0f, 17.5f, 0f);

        m_TweenScle.enabled = true;
        m_TweenScle.ResetToBeginning();
        m_TweenScle.PlayForward();

        m_Trans.localScale = new Vector3(0.7f, 0.25f, 0.7f);

        // Uses only the first contact point, so the collision must report at least one contact.
        GameManger.Instance().UnitBlockHit(coll.gameObject, coll.contacts[0].point);

        // The run animation plays once, and the looping idle is queued to follow it with no delay.
        m_SpineAnimation.state.SetAnimation(0, "Runing", false);
        m_SpineAnimation.state.AddAnimation(0, "Idle", true, 0f);
    }

    public void ReStart(Color _nomal, Color _attack)
    {
        if (m_Trail != null)
        {
            m_Trail.Clear();
        }

        m_ColorNormal = _nomal;
        m_ColorAttack = _attack;

        m_rigidbody.isKinematic = false;
        gameObject.SetActive(true);
        // Ends in normal mode, so ReStart always shows the colour passed as _nomal.
        AttackMode(false);
    }

    public void AttackMode(bool mode)
    {
        m_SfxAttack.SetActive(mode);

        if (mode)
        {
            for (int i = 0; i < m_matList.Count; ++i)
            {
                m_matList[i].SetColor("_Color", m_ColorAttack);
            }

            // The null check sits in the loop condition, so units without a trail skip only the
            // trail recolouring.
            for (int i = 0; m_Trail != null && i < m_Trail.materials.Length; ++i)
            {
                m_Trail.materials[i].SetColor("_Color", m_ColorAttack);
            }
        }
        else
        {
            for (int i = 0; i < m_matList.Count; ++i)
            {
                m_matList[i].SetColor("_Color", m_ColorNormal);
            }

            for (int i = 0; m_Trail != null && i < m_Trail.materials.Length; ++i)
            {
                m_Trail.materials[i].SetColor("_Color", m_ColorNormal);
            }
        }
    }
}
