/*
 * Harmful counterpart of Buff: an asset made from the Effects/Debuff menu that carries an icon,
 * full duration, running countdown, value and OnUseGo for IEffect users.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Effects/Debuff")]
public class Debuff : ScriptableObject, IEffect {

    public DebuffTypes debuffType;

    [SerializeField]
    private Sprite _icon;
    public Sprite icon {
        get {
            return _icon;
        }
        set {
            _icon = value;
        }
    }
    [SerializeField]
    private float _time;
    public float time {
        get {
            return _time;
        }
        set {
            _time = value;
        }
    }

    [SerializeField]
    private float _timeReal;

    /// <summary>
    /// Holds the remaining time next to the fixed time. EffectIcon displays it each FixedUpdate,
    /// and both constructors reset it to time.
    /// </summary>
    public float timeReal {
        get {
            return _timeReal;
        }
        set {
            _timeReal = value;
        }
    }
    [SerializeField]
    private float _value;
    public float value {
        get {
            return _value;
        }
        set {
            _value = value;
        }
    }
    [SerializeField]
    private GameObject _OnUseGo;
    public GameObject OnUseGo {
        get {
            return _OnUseGo;
        }
        set {
            _OnUseGo = value;
        }
    }

    public Debuff() {
        timeReal = time;
    }

    /// <summary>
    /// Copies debuffType and every IEffect field from debuff, then restarts the countdown at the
    /// copied full duration.
    /// </summary>
    public Debuff(Debuff debuff) {
        debuffType = debuff.debuffType;
        icon = debuff.icon;
        time = debuff.time;
        timeReal = time;
        value = debuff.value;
        OnUseGo = debuff.OnUseGo;
    }

}
