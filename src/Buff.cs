/*
 * A buff asset, made from the Effects/Buff menu, that gives IEffect users an icon, a full duration
 * in time, a running countdown in timeReal, a strength value and an OnUseGo object. Both
 * constructors start timeReal at the full duration. The copy constructor copies buffType and the
 * IEffect fields but leaves Passive and _debuffEffect at their defaults.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Effects/Buff")]
public class Buff : ScriptableObject, IEffect {

    public BuffTypes buffType;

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
    /// EffectIcon reads this value each FixedUpdate and shows it as the seconds left.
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

    public bool Passive;

    public Debuff _debuffEffect;

    public Buff() {
        timeReal = time;
    }

    public Buff(Buff buff) {
        buffType = buff.buffType;
        icon = buff.icon;
        time = buff.time;
        timeReal = time;
        value = buff.value;
        OnUseGo = buff.OnUseGo;
    }

}
