/*
 * Spawns a minimap icon as a child of this object on Start and tints it, gated by a level read
 * from FileBasedPrefs under "bld_map". Floor, character and friendly targets get an icon at any
 * level. Enemies need level 2 and environment objects need level 3. From level 4 for enemies and
 * level 5 for environment, the tint comes from a child Mob's XP value or level, or from a child
 * Container's price. A customColor other than white overrides every tint.
 */
using UnityEngine;

public class MinimapTarget : MonoBehaviour
{
    public enum MinimapTypes
    {
        floor,
        environment,
        enemy,
        character,
        friendly
    }
    public GameObject MinimapIcon;
    public MinimapTypes minimapType;
    public Color customColor = Color.white;
    SpriteRenderer _minimapIcon;

    void Start()
    {
        UpdateIcon();
    }
    void UpdateIcon()
    {
        // A missing key reads as 1, and values below 1 are raised to 1, so the level-gated cases
        // see a level of at least 1.
        int level = FileBasedPrefs.GetInt("bld_map", 1);
        if (level < 1)
        { level = 1; }

        switch (minimapType)
        {
            case MinimapTypes.floor:
                CreateIcon();
                break;
            case MinimapTypes.character:
                CreateIcon();
                break;
            case MinimapTypes.friendly:
                CreateIcon();
                break;
            case MinimapTypes.enemy:
                if (level >= 2)
                {
                    CreateIcon();                    
                    // This sits inside the enemy case, so the comparison is true here and the icon
                    // is set to red.
                    _minimapIcon.color = minimapType == MinimapTypes.enemy ? Color.red : Color.magenta;
                }
                // Level 4 implies level 2, so the icon already exists here. A normal mob's red
                // tint scales with XP_price over 500: an XP_price of 250 gives red 0.5. Other
                // priorities get green from lvl over 100: lvl 50 gives green 0.5.
                if (level >= 4 && GetComponentInChildren<Mob>())
                {
                    if (GetComponentInChildren<Mob>().mobPriority == Mob.MobPriority.normal)
                    {
                        _minimapIcon.color = new Color(Mathf.Clamp01(GetComponentInChildren<Mob>().XP_price / 500f), 0.1f, 0);
                    }
                    else
                    {
                        _minimapIcon.color = new Color(0, Mathf.Clamp01(GetComponentInChildren<Mob>().lvl / 100f), 0.2f);
                    }
                }
                break;
            case MinimapTypes.environment:
                if (level >= 3)
                {
                    CreateIcon();                    
                }
                if (level >= 5 && GetComponentInChildren<Container>())
                {
                    // Blue scales with the container's price over 1000, clamped to 1: a price of
                    // 500 gives blue 0.5.
                    _minimapIcon.color = new Color(0, 0.1f, Mathf.Clamp01(GetComponentInChildren<Container>().price / 1000f));
                }
                break;

            default:
                break;
        }

        // This runs after the switch so it wins over any tint. The null check skips targets whose
        // level was too low to get an icon.
        if (_minimapIcon && customColor != Color.white) { _minimapIcon.color = customColor; }
    }
    void CreateIcon()
    {
        // The icon is instantiated only once, as a child at this object's pose. Later calls reuse
        // the cached SpriteRenderer.
        if (!_minimapIcon)
        {
            _minimapIcon = Instantiate(MinimapIcon, transform.position, transform.rotation, transform).GetComponent<SpriteRenderer>();            
        }
    }
}
