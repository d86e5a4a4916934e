/*
 * While a creature of another faction is inside the trigger, it carries the Debuff. The Debuff is
 * removed on exit only when removeOnExit is set, and from every such creature within 1.6 units
 * when the zone is destroyed.
 */
using UnityEngine;

public class DeBuffZone : MonoBehaviour {
	public Debuff effect;
	public bool removeOnExit;

	public c.Factions parentFaction;

	public void Init() {
		// Swaps the serialized effect for a new Debuff built from it. Later BuffsContains and
		// RemoveEffect calls compare against this new instance.
		effect = new Debuff(effect);
	}

	private void OnTriggerEnter2D(Collider2D collision) {
		if (collision.GetComponent<Creature>() && collision.GetComponent<Creature>().faction != parentFaction && !collision.GetComponent<Creature>().BuffsContains(effect)) {
			collision.GetComponent<Creature>().AddEffect(effect, true);
		}
	}

	private void OnTriggerExit2D(Collider2D collision) {
		if (removeOnExit && collision.GetComponent<Creature>() && collision.GetComponent<Creature>().faction != parentFaction && collision.GetComponent<Creature>().BuffsContains(effect)) {
			collision.GetComponent<Creature>().RemoveEffect(effect);
		}
	}

	private void OnDestroy() {
		Collider2D[] cs = Physics2D.OverlapCircleAll(transform.position, 1.6f); //фигурка с эффектом
		if (cs.Length > 0) {
			foreach (Collider2D col in cs) {
				if (col.GetComponent<Creature>() && col.GetComponent<Creature>().faction != parentFaction && col.GetComponent<Creature>().BuffsContains(effect)) {
					col.GetComponent<Creature>().RemoveEffect(effect);
				}
			}
		}
	}
}
