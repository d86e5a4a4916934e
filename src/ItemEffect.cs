/*
 * Base asset for item effects, holding Russian and English title, modifier title and description
 * text, an icon and a path string.
 */
using UnityEngine;

public class ItemEffect: ScriptableObject{
    public string Title_RU;
    public string Title_EN;
    public string TitleMod_RU;
    public string TitleMod_EN;
    public string Descr_RU;
    public string Descr_EN;
    public Sprite Icon;
    public string path;
}
