/*
 * Moves a trap projectile along its local right axis each physics step. On a trigger contact it
 * damages a Creature, and with exploration set also nearby Creatures, or damages a Container, then
 * plays its effects and disables itself.
 */
using UnityEngine;

public class ArrowForTrap : MonoBehaviour {

	public bool exploration;

	public int damage = 1;
	public float speed = 1;

	public GameObject DestroyParticles;
	public AudioClip initSound, destroySound;

	Rigidbody2D rigid;

	private void Awake() {
		rigid = GetComponent<Rigidbody2D>();
	}

	private void OnEnable() {
		if (initSound && SFXController.Instance)
			SFXController.Instance.PlaySFX(initSound, transform.position);
	}

	private void FixedUpdate() {
		rigid.velocity = transform.right * speed * Time.fixedDeltaTime;
	}

	private void OnTriggerEnter2D(Collider2D coll) {
		if (coll.GetComponent<Creature>()) {
			coll.GetComponent<Creature>().SetDamage(damage, 1, true);

			//бахнем дополнительный урон всем кроме попавшего
			if (exploration) {
				// The splash radius is 1 world unit. damage / 2 is integer division, so damage 1
				// gives 0 splash and damage 5 gives 2.
				Collider2D[] cs = Physics2D.OverlapCircleAll(transform.position, 1);

				foreach (Collider2D c in cs) {
					if (c.GetComponent<Creature>() && c != coll)
						c.GetComponent<Creature>().SetDamage(damage / 2, 1, true);
				}
			}
		}
		else if (coll.GetComponent<Container>()){
			coll.GetComponent<Container>().SetDamage(1, true);
		}
		else if (coll.GetComponent<ArrowForTrap>())
			return;

		// Any collider except another arrow reaches this point, including colliders with neither a
		// Creature nor a Container, so those also stop the arrow.
		if (DestroyParticles)
			Destroy(Instantiate(DestroyParticles, transform.position, Quaternion.identity), 2);

		if (destroySound && SFXController.Instance)
			SFXController.Instance.PlaySFX(destroySound, transform.position);

		// The object is disabled rather than destroyed, so OnEnable plays initSound again if it is
		// re-enabled.
		gameObject.SetActive(false);
	}
}
