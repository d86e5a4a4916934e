/*
 * A breakable object whose loot is rolled once in Start and held inactive until the object breaks.
 * Start scales price by a random 0.5–1.5 factor and GM.curDungLvl, then GenerateLoot instantiates
 * deactivated drops into droped until their counted value reaches that budget. SetDamage lowers
 * hp; at zero or below it passes droped to GM.CreateLoot, applies AttackDebuff within explRange,
 * updates persistent counters, spawns effects and destroys itself or its parent. A hit that leaves
 * hp above zero starts Shake, and the shaked flag keeps it to one run at a time. OnDestroy turns a
 * linked Master NPC hostile.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using SmartLocalization;

public class Container : MonoBehaviour {

	public float hp;

	public float price;

	public bool DestroyParent;

	//остальные выпадения из объекта в зависимости от цены объекта
	public List<GameObject> coinsDrop;
	public List<SO_Item> itemsList;

	//влиет на процент выпадения предметов из объекта при спавне
	[Range(-0.35f, 0.35f)]
	public float itemDropMod;

	public float explRange;
	public float explDamage;

	public GameObject DestroyedParticles;
	public GameObject DestroyedSpawnObjects;

	public int destrSpawnObj_count = 0;
	public float destrSpawnObj_range;

	public bool hide;

	public Debuff AttackDebuff;

	public bool canBarricadeArch, coffin;

	public NPC Master;

	public SpriteRenderer[] ShowItemsSRs;

	bool shaked;
	GameManager GM;

	public AudioClip DestroySound;

	public int maxCoins = 5;
	public int maxTrashDrop = 2;
	public int maxOtherDrop = 1;
	/// <summary>
	/// Holds the pre-built loot; each entry stays inactive until CreateLoot receives the list when
	/// the container breaks.
	/// </summary>
	List<GameObject> droped = new List<GameObject>();


	private void Start() {
		GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();

		// For example, price 100 with a roll of 1.2 at curDungLvl 3 gives 360. The clamp caps the
		// result at 30000 on deep levels.
		price *= Random.Range(0.5f, 1.5f) * GM.curDungLvl;
		price = Mathf.Clamp(price, 0, 30000);
		GenerateLoot();
	}

	public void SetDamage(float dmg, bool notPlayerDamage = false, bool containerDestrEffect = false) {

		// Damage is tripled only when the caller sets containerDestrEffect. ArrowForTrap passes
		// only notPlayerDamage, so its hit stays at 1 and causes no camera shake.
		if (containerDestrEffect)
			dmg *= 3f;

		if (!notPlayerDamage)
			GM.CC.Shake(0.05f, 0.05f, false);

		hp -= dmg;

		if (hp <= 0) {
			if (DestroySound != null)
				GM.SFX.PlaySFX(DestroySound, transform.position);

			if (explRange > 0) {
				// Every Creature within explRange receives AttackDebuff through AddPoison, with no
				// faction check.
				foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position, explRange)) {
					if (col.GetComponent<Creature>()) {
						col.GetComponent<Creature>().AddPoison(AttackDebuff);
					}				
				}
			}

			GM.CreateLoot(droped, transform.position);

			if (coffin) {
				// The counter rises on every coffin whether or not Steam is running, so the 50
				// threshold is checked again on each later coffin once Steam is initialized.
				FileBasedPrefs.SetInt("coffins", FileBasedPrefs.GetInt("coffins") + 1);

				if (SteamManager.Initialized && FileBasedPrefs.GetInt("coffins") >= 50)
					SteamStatsAndAchievements.UnlockAchievement("ACHIEVEMENT_ID_COFFINS");
			}

			if (hide) {
				GM.GetComponent<PopupTextManager>().CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("hidenObject"), new Color(0.6f, 0.1f, 0.8f), 1.25f);
				FileBasedPrefs.SetInt("hiddenDesr", FileBasedPrefs.GetInt("hiddenDesr") + 1);

				if (SteamManager.Initialized && FileBasedPrefs.GetInt("hiddenDesr") >= 50)
					SteamStatsAndAchievements.UnlockAchievement("ACHIEVEMENT_ID_HIDDEN");
			}
				
			Destroy(Instantiate(DestroyedParticles, transform.position, Quaternion.identity), 1);

			if (DestroyedSpawnObjects) {
				for (int i = 0; i < destrSpawnObj_count; i++) {
					Vector3 rndSpawn;
					// Offsets fall within a square of half-width destrSpawnObj_range. Each piece
					// gets a random z rotation and is removed after 15 seconds.
					rndSpawn = new Vector3(Random.Range(-1f, 1f) * destrSpawnObj_range, Random.Range(-1f, 1f) * destrSpawnObj_range, 0);

					Destroy(Instantiate(DestroyedSpawnObjects, transform.position + rndSpawn, Quaternion.Euler(0, 0, Random.Range(0, 360))), 15);
				}
			}

			if (DestroyParent && transform.parent != null) {
				Destroy(transform.parent.gameObject);
			}
			else
				Destroy(gameObject);
		}
		else {
			if (!shaked)
				StartCoroutine(Shake(0.06f, 0.12f));
		}
	}

	private void GenerateLoot() {

		if (itemsList.Count > 0 || coinsDrop.Count > 0) {
			int curPrice = 0;
			int coinddrops = 0;
			int trashdrops = 0;
			int otherdrops = 0;

			List<int> toRemove = new List<int>();

			while (curPrice < price && (coinsDrop.Count > 0 || itemsList.Count > 0)) {
				if (coinsDrop.Count > 0) {
					// The coin chance is 0.45 - itemDropMod, so the Range limits give 0.10 to
					// 0.80. A failed roll falls through to an item draw.
					if (Random.value < 0.45f - itemDropMod) {
						// Each coin-branch roll counts price/15, at least 1, even when no coin
						// spawns, so the loop always ends; e.g. price 300 adds 20.
						curPrice += Mathf.Max(1, Mathf.FloorToInt(price / 15));

						if (coinsDrop.Count > 0 && Random.value < 0.5f && coinddrops < maxCoins) {
							int t = coinsDrop.Count == 1 ? 0 : Random.Range(0, coinsDrop.Count);

							droped.Add(Instantiate(coinsDrop[t]));
							droped[droped.Count - 1].GetComponent<ItemDrop>().DefInit();
							droped[droped.Count - 1].SetActive(false);

							curPrice += coinsDrop[t].GetComponent<ItemDrop>().PricePerUnit * coinsDrop[t].GetComponent<ItemDrop>().Value;
							coinddrops++;
						}
						continue;
					}
				}
				else {
					// For item-only containers, a filler roll with chance 0.1 + itemDropMod adds
					// price / 3 (for example, 300 adds 100) and draws nothing.
					if (Random.value < 0.1f + itemDropMod) {
						curPrice += Mathf.FloorToInt(price / 3);
						continue;
					}
				}

				// With no coins, the filler roll and the item draws, failed ones included, advance
				// curPrice; the loop ends once neither coins nor items are left.
				if (itemsList.Count > 0) {
					int t = 0;
					int draws = 0;

					do {
						// After more than 30 draws without a generable item, price rises by 50 (more
						// coin rolls), or curPrice when there are no coins, and the loop falls
						// through with draws 31, skipping creation.
						if (itemsList.Count == 0 || draws > 30) {
							if (coinsDrop.Count > 0)
								price += 50;
							else
								curPrice += 50;
							break;
						}

						// Random indexes are drawn until the item reports CanGenerateItem or the
						// entry is null; a null entry also ends the do-while.
						t = itemsList.Count == 1 ? 0 : Random.Range(0, itemsList.Count);
						draws++;
					}
					while (itemsList[t] && !itemsList[t].CanGenerateItem());

					try {
						if (draws <= 30) {
							GameObject created = itemsList[t].CreateDrop();
							GameManager.RemoveItemFromList(ref itemsList, itemsList[t], true);
	

							//не хламовые трофеи
							if (created.GetComponent<ItemDrop>().effect == ItemDrop.DropEffect.ITEM_EQUIP || trashdrops >= maxTrashDrop) {
								// The item's Price / 4 must not exceed the budget, so an item
								// priced 400 needs price 100 or more. A rejected drop is destroyed
								// and adds price / 10. When maxOtherDrop is reached or
								// CanGenerateItem refuses, the drop adds price / 30 instead.
								if (created.GetComponent<ItemDrop>().item.Price / 4 <= price) {
									if (otherdrops < maxOtherDrop && created.GetComponent<ItemDrop>().item.CanGenerateItem()) {
										curPrice += created.GetComponent<ItemDrop>().item.Price;

										droped.Add(created);
										droped[droped.Count - 1].GetComponent<ItemDrop>().DefInit();
										droped[droped.Count - 1].SetActive(false);

										toRemove.Add(t);
										otherdrops++;
									}
									else {
										Destroy(created);
										curPrice += (int)(price / 30);
										continue;
									}
								}
								else {
									Destroy(created);
									curPrice += (int)(price / 10);
									continue;
								}

							}
							else {
								// A trash drop adds its full item price and counts toward
								// maxTrashDrop.
								curPrice += created.GetComponent<ItemDrop>().item.Price;

								droped.Add(created);

								droped[droped.Count - 1].GetComponent<ItemDrop>().DefInit();
								droped[droped.Count - 1].SetActive(false);

								trashdrops++;
							}
						}
					}
					catch (System.Exception e) {
						// An exception from one entry is logged with the container name and index,
						// and the while loop carries on.
						Debug.Log("ОШИБКА СОЗДАНИЯ ПРЕДМЕТА: " + name + " (индекс: " + t + ")\n" + e.Message);
					}
				}
			}

			if (droped != null && droped.Count > 0 && ShowItemsSRs != null && ShowItemsSRs.Length > 0) {
				List<ItemDrop> ids = new List<ItemDrop>();

				foreach (GameObject g in droped) {
					if (g.GetComponentInChildren<ItemDrop>() && g.GetComponentInChildren<ItemDrop>().item != null)
						ids.Add(g.GetComponentInChildren<ItemDrop>());
				}

				if (ids.Count == 0)
					return;

				// Fills the preview renderers in order with the icons of the first drops that
				// carry an item, and stops when either list runs out.
				for (int i = 0; i < ShowItemsSRs.Length; i++) {
					if (i > ids.Count - 1)
						return;

					ShowItemsSRs[i].sprite = ids[i].item.Icon;
				}
				
			}
		}

		
	}

	IEnumerator Shake(float time, float str) {
		float next = Time.time + time;
		// The base position is restored after each frame, so the jitter never accumulates.
		Vector2 defPosition = transform.position;

		shaked = true;

		do {
			transform.position = new Vector2(transform.position.x + Random.Range(-str, str), transform.position.y + Random.Range(-str, str));
			yield return new WaitForEndOfFrame();
			transform.position = defPosition;
		}
		while (hp > 0 && Time.time < next);
		
		shaked = false;
	}


	private void OnDestroy() {
		// When the container goes, a linked Master becomes HumanNoFriendly, is set to fighting and
		// gets mass 1. The use button is hidden if Master has a UsableObject child.
		if (Master != null) {
			Master.faction = c.Factions.HumanNoFriendly;
			Master.GetComponent<AIController>().OverlapTargets(false);
			Master.atFight = true;
			Master.GetComponent<Rigidbody2D>().mass = 1f;

			if (Master.GetComponentInChildren<UsableObject>() && GameObject.FindGameObjectWithTag("GameController")) {
				GM.UseButton.gameObject.SetActive(false);
			}
		}
	}
}
