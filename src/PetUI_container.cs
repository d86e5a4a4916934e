/*
 * Keeps one UI entry per companion, placed under the container. AddCompanion creates an entry from
 * the prefab and records the creature's GameObject in pets_go so the same creature is not added
 * twice. OnDie removes the entries for one creature. CheckComp removes entries whose UI object or
 * creature is gone.
 */
using System.Collections.Generic;
using UnityEngine;

public class PetUI_container : MonoBehaviour {

    public GameObject PetUI_prefab;
    public Transform container;
    List<PetUI_stats> pets;
    List<GameObject> pets_go;

    void Awake() {
        // Awake skips Init when AddCompanion has already run it, so entries added before Awake are
        // not wiped.
        if (pets == null) Init();
    }

    void Init() {
        ClearChilds();
        pets = new List<PetUI_stats>();
        pets_go = new List<GameObject>();
    }

    void ClearChilds() {
        if (container.childCount > 0) {
            for (int i = container.childCount - 1; i >= 0; i--) {
                Destroy(container.GetChild(i).gameObject);
            }
        }
    }

    public void OnDie(Creature c) {
        if (pets != null && pets.Count > 0) {
            // Walking backwards lets RemoveAt drop items without shifting entries not yet visited.
            for (int i = pets.Count - 1; i >= 0; i--) {
                if (pets[i].creature == c) {
                    if (pets[i] != null && pets[i].gameObject) Destroy(pets[i].gameObject);
                    pets.RemoveAt(i);
                }
            }
        }
    }

    public void CheckComp() {
        if (pets != null && pets.Count > 0) {
            for (int i = pets.Count - 1; i >= 0; i--) {
                // Unity's == null also matches destroyed objects, so entries whose UI or creature
                // has been destroyed are removed too.
                if (pets[i] == null || pets[i].creature == null) {
                    if (pets[i] != null && pets[i].gameObject) Destroy(pets[i].gameObject);
                    pets.RemoveAt(i);
                }
            }
        }
    }

    public void AddCompanion(Creature c, Sprite icon) {
        if (pets == null) Init();
        if (c != null) {
            if (pets_go.Contains(c.gameObject)) return;
            pets.Add(Instantiate(PetUI_prefab, container).GetComponent<PetUI_stats>());
            pets[pets.Count - 1].SetCreature(c, icon);
            pets_go.Add(c.gameObject);
        }
    }
}
