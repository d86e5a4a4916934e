/*
 * Using the table clears the map fog on the GameController's UI_RightTopBar, then opens the map
 * screen.
 */
using UnityEngine;

public class UO_TableMap : IUO
{
    private UI_RightTopBar bar;

    public override void Initialize()
    {
        bar = GameObject.FindGameObjectWithTag("GameController").GetComponentInChildren<UI_RightTopBar>();
    }

    public override void OnUse()
    {
        bar.ClearMapFog();
        bar.ShowMapScreen(true);
    }
}
