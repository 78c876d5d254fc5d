/*
 * A power-up pickup used by both players and AI. Awake works out a decision point
 * m_fDecisionMakingDistance to the left, and Start registers it with AIManager. When a Player,
 * Ghost or AIPlayer enters, the effect and animation play only if that racer holds no power.
 * ChangeState then picks a power from GameManager's per-rank tables, or uniformly from types 1 to
 * 5, and passes it to AssignNewPower. Power and PowerStruct are the XML-serializable entries of
 * those tables.
 */
using UnityEngine;
using System.Xml.Serialization;

public class PowerUps : PickUp
{
    public PowerUpType m_PowerUpType;
    public float m_fTime;
    public float m_fDecisionMakingDistance;
    private Vector3 m_vDecisionPoint;
    private Color m_OriginalColor;
    public Color m_DesiredColorTint;
    public AudioClip m_PickupAudio;
    public GameObject m_SFX;
    Power power;
    tk2dSpriteAnimator m_ThisSprite;

    private System.Collections.Generic.List<PowerStruct> m_PowerStructList;

    public PowerUps()
    {
    }

    private void Awake()
    {
        Messenger.AddListener<GameObject>("ManagerInitiated", ManagerInitiated);
        // Computed once from the position at Awake, so moving the pickup later does not move its
        // AI decision point.
        m_vDecisionPoint = transform.position + (Vector3.left * m_fDecisionMakingDistance);
        m_ThisSprite = GetComponent<tk2dSpriteAnimator>();
    }

    private void Start()
    {
        m_OriginalColor = GetComponent<tk2dSprite>().color;
        AIManager.instance.m_ListofDecisionMakingPoints.Add(new DecisionMakingPoint(m_vDecisionPoint, gameObject.transform, ObjectType.PowerUp));
        // This is GameManager's own list, so the tables are shared by every pickup.
        m_PowerStructList = GameManager.Instance.m_PowerCollectionControlList;
    }


    private void OnTriggerEnter(Collider collision)
    {
        GameObject incomingPlayer = collision.gameObject;
        if (collision.tag == "Player" || collision.tag == "Ghost" || collision.tag == "AIPlayer")
        {
            // The entering object must carry a PlayerController.
            PlayerController controller = incomingPlayer.GetComponent<PlayerController>();
            if (controller.m_CurrentPower.m_PowerType == PowerUpType.None)
            {
                SFX(m_SFX);
                PickupAnimation();
            }

            // This runs even when the racer already holds a power. ChangeState decides whether
            // that power is kept.
            ChangeState(incomingPlayer);
        }
    }

    public void ChangeState(GameObject collidedObject)
    {
        PlayerController pController = collidedObject.GetComponent<PlayerController>();

        // A fresh Power is built for each pickup, so racers never share one instance.
        power = new Power();

        int roll = 0;

        // When powers are retained, a racer who holds one gets nothing new and no pickup sound
        // plays.
        if (pController.m_CurrentPower.m_PowerType != PowerUpType.None && GameManager.Instance.m_bRetainPower == true)
        {
            return;
        }
        if (GameManager.Instance.m_bPowerCollectionProbability)
        {

            int numberOfPlayers;

            if (GameManager.Instance.m_GameMode == GameMode.Multiplayer)
                numberOfPlayers = NetManager.instance.m_PlayersConnected.Count;
            else
                numberOfPlayers = GameManager.Instance.m_LobbyPlayers.Count;


            // Last place always uses table 3, and every other rank uses rank - 1. With 4 players,
            // rank 4 maps to table 3 and rank 2 to table 1. With 3 players, rank 3 maps to table
            // 3, so tables 0 to 3 must all exist.
            int tableIndex = (numberOfPlayers == pController.m_iPlayerCurrentRank) ? 3 : (pController.m_iPlayerCurrentRank - 1);

            System.Collections.Generic.List<Power> powers;
            powers = m_PowerStructList[tableIndex].m_PowerList;
            // Int Random.Range excludes the upper bound, so roll runs 1 to the last entry's m_fMax;
            // the list must be sorted by range with the last holding the highest max.
            roll = Random.Range(1, (powers[powers.Count - 1].m_fMax + 1));

            foreach (Power p in powers)
            {
                // Ranges are (min, max]; a roll in no range leaves the racer's power unchanged.
                if (roll > p.m_fMin && roll <= p.m_fMax)
                {
                    power.m_PowerType = p.m_PowerType;
                    pController.AssignNewPower(power);
                    break;
                }
            }

        }
        else
        {
            // Int Random.Range excludes its upper bound, so the values 1 to 5 are cast to
            // PowerUpType. The result is also stored in m_PowerUpType.
            m_PowerUpType = (PowerUpType)Random.Range(1, 6);
            power.m_PowerType = m_PowerUpType;
            pController.AssignNewPower(power);
        }

        // The pickup sound plays whenever no early return happened, even if the roll matched no
        // range.
        CameraControl.instance.PlaySoundEffect(m_PickupAudio);
    }

    private void ManagerInitiated(GameObject go)
    {
    }

    protected override void PickupAnimation()
    {
        m_ThisSprite.Play("PickUpCollection");
        // The callback is assigned, not added, so it replaces any other completion handler. It
        // then switches the sprite back to "PickUp" and clears itself.
        m_ThisSprite.AnimationCompleted = CompleteDelegate;
    }

    void CompleteDelegate(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        m_ThisSprite.Play("PickUp");
        m_ThisSprite.AnimationCompleted = null;
    }

    protected override void SFX(GameObject sfxGameObject)
    {
        // The m_SFX object must have a ParticleSystem.
        sfxGameObject.GetComponent<ParticleSystem>().Play();
    }
}

/// <summary>
/// One entry in a power table. XmlIgnore keeps m_fMin and m_fMax out of XML, so they are neither
/// read from nor written to the file.
/// </summary>
[System.Serializable]
public class Power
{
    [XmlElement("PowerType")]
    public PowerUpType m_PowerType;
    [XmlElement("PowerDec")]
    public PowerDecision m_PowerDec;
    [XmlElement("Waitage")]
    public float m_fWaitage;
    [XmlIgnore]
    public int m_fMin;
    [XmlIgnore]
    public int m_fMax;

    public Power(PowerUpType type)
    {
        m_PowerType = type;
    }

    /// <summary>
    /// XmlSerializer needs a parameterless constructor. It defaults the type to None.
    /// </summary>
    public Power()
    {
        m_PowerType = PowerUpType.None;
    }
}

[System.Serializable]
public class PowerDecisonProbability
{
    [XmlElement("PowerType")]
    public PowerUpType m_PowerType;

    [XmlElement("PowerList")]
    public System.Collections.Generic.List<Power> m_PowerList;
}

/// <summary>
/// One probability table. GameManager's list of these is indexed by the tableIndex worked out in
/// ChangeState.
/// </summary>
[System.Serializable]
public class PowerStruct
{
    [XmlArray("PowerList")]
    public System.Collections.Generic.List<Power> m_PowerList = new System.Collections.Generic.List<Power>();
}
