/*
 * Gives the first child SpriteRenderer a random sprite from spriteList on Awake, and again on each
 * enable if randomOnEnable is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomSprite : MonoBehaviour
{
    public Sprite[] spriteList;
    public bool randomOnEnable;

    SpriteRenderer SR;

    private void OnEnable()
    {
        if(randomOnEnable)
        {
            // SR is assigned in Awake, which Unity runs before the first OnEnable.
            SR.sprite = spriteList[Random.Range(0, spriteList.Length)];
        }
    }

    void Awake ()
    {
        SR = GetComponentInChildren<SpriteRenderer>();
        SR.sprite = spriteList[Random.Range(0, spriteList.Length)];
    }
}
