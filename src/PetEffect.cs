using UnityEngine;

/// <summary>
/// A pet or mercenary trait shown on the hiring screen, with titles and descriptions stored per
/// language.
/// </summary>
[CreateAssetMenu(fileName = "Pet Effect", menuName = "Effects/Pet Effect", order = 4)]
public class PetEffect : ScriptableObject
{
    public string Title_RU;
    public string Title_EN;
    public string Descr_RU;
    public string Descr_EN;
    public Sprite Icon;
}
