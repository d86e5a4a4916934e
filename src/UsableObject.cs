/*
 * Connects player triggers to the IUO in this object's children. A Player-tagged collider whose
 * Creature passes Condition registers this object through GameManager.SetIUO and becomes the
 * target. Leaving the trigger, or destroying this object, goes through GameManager.CheckIUO. OnUse
 * plays the use sound and forwards the call unless the target has no HP left.
 */
using UnityEngine;

public class UsableObject : MonoBehaviour 
{
    public Sprite Icon;
    public AudioClip SFX_OnUse;
    public AudioClip SFX_OnTriggerEnter;
    public bool disableButtonOnUse = true;

    private GameManager GM;
    private SFXController SFX;

    [HideInInspector]
    public IUO _IUO;

    private void Awake()
    {
        GM = FindObjectOfType<GameManager>();
        _IUO = GetComponentInChildren<IUO>();
        SFX = FindObjectOfType<SFXController>();
    }

    private void Start()
    {
        // Initialize runs before UO is assigned, so IUO.Initialize cannot rely on UO.
        _IUO.Initialize();
        _IUO.UO = this;
    }

    public void OnUse()
    {
        if (_IUO.target.HP_cur <= 0) return;
        if (!SFX && GM.SFX) SFX = GM.SFX;
        if (SFX && SFX_OnUse) SFX.PlaySFX(SFX_OnUse, transform.position);
        _IUO.OnUse();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player" && _IUO.Condition(collision.GetComponent<Creature>()))
        {
            if (SFX && SFX_OnTriggerEnter) SFX.PlaySFX(SFX_OnTriggerEnter, SFX.transform.position);
            GM.SetIUO(this);
            _IUO.target = collision.GetComponent<Creature>();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player" && collision.GetComponent<Creature>() == _IUO.target)
        {
            // The target is cleared before OnExit runs, so OnExit sees it as null.
            _IUO.target = null;
            GM.CheckIUO(this);
            _IUO.OnExit();
        }
    }

    void OnDestroy()
    {
        GM.CheckIUO(this);
    }
}
