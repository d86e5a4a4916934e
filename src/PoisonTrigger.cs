/*
 * A poison area that applies AttackDebuff each physics step to the player Character and to mobs
 * whose class is in the list. Init sets damage and time and rebuilds the class list, which holds
 * animal, humanoid and mutant by default. For a defaultPoison puddle, Init also tints it a random
 * green, enables its collider and registers it in the GameManager's blood list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoisonTrigger : MonoBehaviour
{
    public List<Mob.MobClassess> classes;
    public Debuff AttackDebuff;
    public float damage = 5;
    public float time = 1;
    public bool defaultPoison;

    public void Init(float _dmg, float _time, bool defaultTargets = true)
    {
        damage = _dmg;
        time = _time;
        // Replaces the list, so any class added before Init is dropped.
        classes = new List<Mob.MobClassess>();
        if (defaultTargets)
        {
            AddClass(Mob.MobClassess.animal);
            AddClass(Mob.MobClassess.humanoid);
            AddClass(Mob.MobClassess.mutant);
        }
        if (defaultPoison)
        {
            float greenLoss = Random.Range(0f, 0.5f);
            float redBlue = Random.Range(0f, 0.2f);
            // Red and blue share one value from 0 to 0.2 and green drops by up to 0.5, giving a
            // greenish tint with an alpha from 0.75 to 1.
            GetComponent<SpriteRenderer>().color = new Color(redBlue, 1f - greenLoss, redBlue, Random.Range(0.75f, 1));
            GetComponent<CircleCollider2D>().enabled = true;
            GameManager.Instance.UpdateBloodList();
            GameManager.Instance.bloodsGo.Add(gameObject);
        }
    }

    public void AddClass(Mob.MobClassess mobClass)
    {
        classes.Add(mobClass);
    }

    private void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.GetComponent<Creature>())
        {
            // A Character is poisoned whatever its class; any other Creature is checked through
            // its Mob component's class.
            if(coll.GetComponent<Character>() || classes.Contains(coll.GetComponent<Mob>().mobClass))
            {
                coll.GetComponent<Creature>().AddPoison(AttackDebuff);
            }
        }
    }
}
