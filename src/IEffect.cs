using UnityEngine;

/// <summary>
/// A buff or debuff on a creature. time is the full duration and timeReal the time left.
/// </summary>
public interface IEffect
{
    float value { get; set; }
    float time { get; set; }
    float timeReal { get; set; }
    Sprite icon { get; set; }
    GameObject OnUseGo { get; set; }
}
