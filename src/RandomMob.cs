/*
 * A placeholder spawn point that replaces itself with a random mob for the current floor. Init
 * maps the floor name in next to a map type, with each boss floor sharing its normal floor's type.
 * Replace then instantiates a random prefab from that type's list, raises its level by the saved
 * depth, points it at the player, registers it with the GameManager and destroys this object. next
 * must be set before Init runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomMob : MonoBehaviour
{
    private c.MapTypes location;
    public List<GameObject> catacombsMobs;
    public List<GameObject> cryptMobs;
    public List<GameObject> prisonMobs;
    public List<GameObject> tombMobs;
    public List<GameObject> waterDungMobs;
    public List<GameObject> ruinsMobs;

    [HideInInspector]
    public string next;

    public void Init()
    {
        // A name not listed here leaves location at its default value.
        switch (next)
        {
            case "floor_catacombs":
            case "floor_catacombsBoss":
                location = c.MapTypes.CATACOMBS;
                break;
            case "floor_crypt":
                location = c.MapTypes.CRYPT;
                break;
            case "floor_prison":
            case "floor_prisonBoss":
                location = c.MapTypes.PRISON;
                break;
            case "floor_tomb":
                location = c.MapTypes.TOMB;
                break;
            case "floor_waterDung":
            case "floor_waterDungBoss":
                location = c.MapTypes.WATERDUNG;
                break;
            case "floor_ruins":
                location = c.MapTypes.RUINs;
                break;
        }
        Replace();
    }

    private void Replace()
    {
        AIController _mob = null;
        switch (location)
        {
            case c.MapTypes.CATACOMBS:
                // The integer Random.Range excludes its upper bound, so any index from 0 to Count
                // minus 1 can be picked.
                _mob = Instantiate(catacombsMobs[Random.Range(0, catacombsMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.PRISON:
                _mob = Instantiate(prisonMobs[Random.Range(0, prisonMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.CRYPT:
                _mob = Instantiate(cryptMobs[Random.Range(0, cryptMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.TOMB:
                _mob = Instantiate(tombMobs[Random.Range(0, tombMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.WATERDUNG:
                _mob = Instantiate(waterDungMobs[Random.Range(0, waterDungMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.RUINs:
                _mob = Instantiate(ruinsMobs[Random.Range(0, ruinsMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
        }

        // The level gain is the saved realDeep value scaled by a random 0.8 to 1.2 and then
        // truncated: a depth of 10 with a factor of 1.15 adds 11.
        _mob.GetComponent<Creature>().lvl += (int)(FileBasedPrefs.GetInt("realDeep", 0) * Random.Range(0.8f, 1.2f));
        _mob._target = FindObjectOfType<PlayerController>().transform;
        _mob.Staing(0f);
        _mob.transform.LookAt(_mob._target, transform.forward);
        GameManager.Instance.AddMob(_mob);
        // The placeholder is destroyed only after the mob has been spawned and registered.
        Destroy(gameObject);
    }
}
