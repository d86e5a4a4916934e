/*
 * Drives the inventory screen. It mirrors the player Character's bag list and six equipment fields
 * into slot images, and shows a details panel for the chosen item. It also carries out equip,
 * unequip, drop, sell, use, quick-slot and destroy actions on that Character. Init must run first:
 * it finds the Player-tagged Character, sizes the bag grid and looks up the SFX and GameManager,
 * and several entry points call it lazily when character is null. The field selectedIndex ties the
 * actions together: 0 or more is a position in character.inventory, while -1 to -6 mean the ring,
 * head, amulet, shield, body and weapon slots. Almost every action ends in DisplayInventory, which
 * redraws the slots and then calls DisplayItemDetails to rebuild the panel and choose which
 * buttons are visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// Keeps no item data of its own. Every read and write goes to the Character cached in character,
/// so the UI is only correct after DisplayInventory has run following a change.
/// </summary>
public class InventoryManager : MonoBehaviour {

	/// <summary>
	/// Null until Init or EquipItem finds the player. EquipItem sets it back to null when GM was
	/// never assigned, so the next DisplayInventory runs Init again.
	/// </summary>
	Character character;
	/// <summary>
	/// When true, DisplayItemDetails offers a sell button. Trash needs only this flag; weapons,
	/// shields, arrows, books, armor and helmets also need the "bld_trader" pref to be at least 3.
	/// </summary>
	public bool sell;

	//Slots
	[Header("Slots")]
	public Image[] inventoryMain;
	/// <summary>
	/// Its height is set in Init from the bag capacity, so the scroll area fits exactly the visible
	/// rows.
	/// </summary>
	public RectTransform invSizeRect;
	public Sprite defaultSprite;
	/// <summary>
	/// Prefab placed under a slot icon to show a stack count. It is only instantiated when the icon
	/// has no Text child yet and the usable stack holds more than one.
	/// </summary>
	public GameObject itemSlotCount;

	//Equip
	[Header("Equip")]
	public Image[] equips;
	/// <summary>
	/// Selection code read by every action. Values 0 and up index character.inventory, and -1 to -6
	/// are the equipment slots in the order set by OnEquipDown. The starting value -1 therefore
	/// resolves to the ring slot in the slot switches.
	/// </summary>
	public int selectedIndex = -1;

	//Details
	[Header("Details")]
	public Image detImage;
	/// <summary>
	/// Cleared at the start of each DisplayItemDetails call and then filled per item class.
	/// detStats1 to detStats4 are used top to bottom, and a later branch may take the next free
	/// line.
	/// </summary>
	public Text
	detTitle,
	detClass,
	detStats1,
	detStats2,
	detStats3,
	detStats4;
	/// <summary>
	/// Heading above the effect list, shown only when DisplayItemDetails creates at least one
	/// effect row.
	/// </summary>
	public GameObject det_EfListTitle;
	public Text detDetails;
	/// <summary>
	/// Parent of the effect rows instantiated from EffectGO. It also holds detDetails, which the
	/// clearing loop skips and which is moved below the rows after they are added.
	/// </summary>
	public Transform EffectsContainer;
	public GameObject EffectGO;

	public Color[] QualitiesColors = new Color[5];

	public Button
	butEquip,
	butDrop,
	butSell,
	butUse,
	butDestroy,
	butDestroyAll;
	/// <summary>
	/// Quick-slot buttons. Under each one, child 1 holds the icon Image, child 2 the count Text and
	/// child 3 the highlight Image used for curUsableIndex.
	/// </summary>
	public Button[] usSlots;

	/// <summary>
	/// Set by DestroyWarningButton (false) or DestroyALL_WarningButton (true) and read by
	/// DestroyWarningConfirm to choose between removing one item and removing every matching copy.
	/// </summary>
	public bool destroyAll;
	/// <summary>
	/// Placeholder silhouettes shown in the head, body, left-hand and right-hand slots only while
	/// those slots are empty.
	/// </summary>
	public Image
	DefaultHeadIcon,
	DefaultBodyIcon,
	DefaultLeftHandIcon,
	DefaultRightHandIcon;

	/// <summary>
	/// Confirmation panel for destroying items. Every DisplayInventory and slot click hides it
	/// again, so the warning never outlives a selection change.
	/// </summary>
	public GameObject DestroyWarning;

	//Advanced Stats
	[Header("Advanced Stats")]
	public Image
	bar_HP,
	bar_MP;
	public Text
	txt_HP,
	txt_MP,
	txt_Coins,
	txt_Gems;
	/// <summary>
	/// Both get the "UP" trigger after money changes; only anim_Coins is triggered in this class.
	/// </summary>
	public Animator
	anim_Coins,
	anim_Gems;

	//Audio
	[Header("Audio")]
	public AudioClip
	InvOpenSound,
	InvCloseSound,
	EquipItemSound,
	UnequipItemSound,
	SelectItemSound,
	SellSound;
	/// <summary>
	/// Can stay null when no SFXController exists, so every PlaySFX call is guarded by a check on
	/// SFX.
	/// </summary>
	SFXController SFX;
	GameManager GM;

	//Gamepad
	[Header("Gamepad")]
	public Scrollbar VerticalBar;

	/// <summary>
	/// Prepares the screen before first use. It resolves the Character, sizes the grid to the bag
	/// capacity (invSize plus inv_mod), drops null entries from the bag, finds the sound and game
	/// managers, and scrolls to the top.
	/// </summary>
	public void Init () {
		if (character == null) {
			character = GameObject.FindGameObjectWithTag ("Player").GetComponent<Character> ();
		}
		// The bag grid is 4 columns of 140-unit rows, a partial last row counted whole. A capacity
		// of 18 gives 5 rows (700).
		invSizeRect.sizeDelta = new Vector2 (0, (((int)character.invSize + character.inv_mod + 3) / 4) * 140);
		// Hides the slot images past capacity, walking down from the end of the array. For
		// example, with 24 slot images and a capacity of 18, images 23 down to 18 are deactivated.
		for (int i = inventoryMain.Length - 1; i >= (int)character.invSize + character.inv_mod; i--) {
			inventoryMain [i].gameObject.SetActive (false);
		}
		if (character.inventory.Count > 0) {
			// Walks backwards so that removing an entry never shifts the positions of entries
			// still to be visited.
			for (int i = character.inventory.Count - 1; i >= 0; i--) {
				if (character.inventory [i] == null) {
					character.inventory.RemoveAt (i);
				}
			}
		}
		invSizeRect.position = Vector3.zero;
		// Uses the singleton when it is set and falls back to a scene search.
		if (SFXController.Instance) {
			SFX = SFXController.Instance;
		} else {
			SFX = FindObjectOfType<SFXController> ();
		}
		GM = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameManager> ();
		// A normalized position of one puts a ScrollRect at its top, so the first bag row is
		// visible on open.
		GetComponentInChildren<ScrollRect> ().normalizedPosition = Vector3.one;


	}

	/// <summary>
	/// Quick-slot index drawn with a white highlight (child 3) when the usable slots are redrawn.
	/// </summary>
	public int curUsableIndex;
	/// <summary>
	/// Scrolls the bag so gamepad selection stays visible, and does nothing under other input
	/// types. v is the row of the selected slot; the bar value is 1 - v / rows, and the last row is
	/// forced to 0. With capacity 18 there are 5 rows: v = 2 gives 0.6, and v = 4 matches the last
	/// row and gives 0.
	/// </summary>
	public void OnSelectMoveVerticalBar(int v){
		if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD) {
			// Gamepad navigation can arrive before the screen was opened, so the Character is
			// resolved here on demand.
			if (!character)
				Init ();
			int maxValue = ((int)character.invSize + character.inv_mod + 3) / 4;
			VerticalBar.value = 1f - (float)v / maxValue;
			Debug.Log ("v: " + v + ", other: " + (((int)character.invSize + character.inv_mod + 3) / 4));
			if (v + 1 == ((int)character.invSize + character.inv_mod + 3) / 4)
				VerticalBar.value = 0;
			Debug.Log ("Max: " + maxValue + ", v: " + v + ", value: " + VerticalBar.value);
		} 
	}

	/// <summary>
	/// Refreshes the HP and stamina bars and the money and gem counters. The try block swallows any
	/// exception, so a missing reference leaves the remaining fields unchanged instead of stopping
	/// the caller.
	/// </summary>
	public void UpdateStats(){
		try{
			// The bars fill by the ratio of current to maximum. For example, 30 of 120 HP fills a
			// quarter of the bar.
			bar_HP.fillAmount = character.HP_cur / character.HP_max;
			bar_MP.fillAmount = character.ST_cur / character.ST_max;
			txt_HP.text = Mathf.CeilToInt(character.HP_cur).ToString() + "/" + Mathf.CeilToInt(character.HP_max).ToString();
			txt_MP.text = Mathf.CeilToInt(character.ST_cur).ToString() + "/" + Mathf.CeilToInt(character.ST_max).ToString();
			// Amounts under 10 are printed plainly because the "0,0" format pads to two digits,
			// which would turn 5 into "05". Larger amounts get group separators, so 1234 becomes
			// "1,234" in a culture that uses commas. Coins are curMoney plus moneyMod.
			txt_Coins.text = (GM.curMoney + GM.moneyMod) < 10 ? (GM.curMoney + GM.moneyMod).ToString() : (string.Format("{0:0,0}", (GM.curMoney + GM.moneyMod)));
			// Gems are not held by GameManager; they are read from the "gems" pref, defaulting to
			// 0.
			txt_Gems.text = FileBasedPrefs.GetInt("gems", 0) < 10 ? FileBasedPrefs.GetInt("gems", 0).ToString() : (string.Format("{0:0,0}", FileBasedPrefs.GetInt("gems", 0)));
		}
		catch{
		}
	}

	/// <summary>
	/// Redraws the whole screen from itemsList. It fills the six equipment icons with the larger
	/// inset, sets the empty-slot placeholders, fills one image per bag capacity slot, and then
	/// shows curItem in the details panel. A null curItem clears the panel and hides every action
	/// button.
	/// </summary>
	public void DisplayInventory(List<SO_Item> itemsList, SO_Item curItem = null){
		if (character == null) {
			Init ();
		}
		// equips is indexed 0 ring, 1 head, 2 amulet, 3 shield, 4 body, 5 weapon, the same order
		// OnEquipDown turns into -1 to -6.
		CreateChildImage (equips [0].transform, character.Ring?character.Ring.Icon:null, true);
		CreateChildImage (equips [1].transform, character.Head?character.Head.Icon:null, true);
		CreateChildImage (equips [2].transform, character.Amulet?character.Amulet.Icon:null, true);
		CreateChildImage (equips [3].transform, character.Shield?character.Shield.Icon:null, true);
		CreateChildImage (equips [4].transform, character.Body?character.Body.Icon:null, true);
		CreateChildImage (equips [5].transform, character.Weapon?character.Weapon.Icon:null, true);

		DefaultHeadIcon.gameObject.SetActive (!character.Head);
		DefaultBodyIcon.gameObject.SetActive (!character.Body);
		DefaultLeftHandIcon.gameObject.SetActive (!character.Shield);
		DefaultRightHandIcon.gameObject.SetActive (!character.Weapon);

		DestroyWarning.SetActive (false);

		// Loops over capacity, not list length, so slots past the end of itemsList (or holding
		// null) get a cleared image instead of a stale icon.
		for(int i = 0; i < (int)character.invSize + character.inv_mod; i++){ //Заполняем вещами
			if (itemsList.Count > i && itemsList [i]) {
				// Only usables pass their object through, so only they can show a stack count on
				// the slot.
				SO_ItemUsable itU = (itemsList[i] is SO_ItemUsable) ? ((SO_ItemUsable)itemsList[i]) :null;
				CreateChildImage (inventoryMain [i].transform, itemsList [i].Icon, false, itU);
			} else {
				CreateChildImage (inventoryMain [i].transform, null);
			}
		}


		// OnEquipDown relabels this button "Unequip", so a redraw that shows an item resets the
		// label to "Equip".
		if (curItem != null) {
			butEquip.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("itemEquip");
		}
		DisplayItemDetails (curItem);
	}

	/// <summary>
	/// Handles a click on bag slot index. A slot holding an item becomes the selection and its
	/// details are shown with a select sound. A slot past the end of the list clears the panel but
	/// leaves selectedIndex as it was.
	/// </summary>
	public void OnSlotDown(int index){
		butEquip.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("itemEquip");

		DestroyWarning.SetActive (false);

		if (character.inventory.Count > index) {
			if (SFX)
				SFX.PlaySFX (SelectItemSound, SFX.transform.position);
			selectedIndex = index;
			DisplayItemDetails (character.inventory [index]);
		} else if (character.inventory.Count <= index)
			DisplayItemDetails (null);
	}

	/// <summary>
	/// Handles a click on equipment button index 0 to 5. It shows the equipped item (or an empty
	/// panel) and stores -1 to -6 in selectedIndex. It runs after DisplayItemDetails, so it
	/// overrides the destroy-all button and the button label that method set.
	/// </summary>
	public void OnEquipDown(int index){
		switch (index) {
		case 0: //Кольцо
			DisplayItemDetails (character.Ring);
			selectedIndex = -1;
			break;
		case 1: //Шапка
			DisplayItemDetails (character.Head);
			selectedIndex = -2;
			break;
		case 2: //Амулет
			DisplayItemDetails (character.Amulet);
			selectedIndex = -3;
			break;
		case 3: //Щит
			DisplayItemDetails (character.Shield);
			selectedIndex = -4;
			break;
		case 4: //Броня
			DisplayItemDetails (character.Body);
			selectedIndex = -5;
			break;
		case 5: //Оружие
			DisplayItemDetails (character.Weapon);
			selectedIndex = -6;
			break;
		}
		DestroyWarning.SetActive (false);
		butDestroyAll.gameObject.SetActive (false);
		butEquip.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("itemUnequip");
	}

	/// <summary>
	/// Rebuilds the details panel for item, or clears it when item is null. It resets all texts,
	/// effect rows and quick slots. Equipment gets a quality line, a title colour, effect rows and
	/// a title built from localized text plus the first effect's modifier; other items get a title
	/// with their stack count. A switch on itemClass then fills the stat lines, and comparisons
	/// against the equipped item appear only when a bag slot is selected.
	/// </summary>
	public void DisplayItemDetails(SO_Item item){
		SO_ItemEquip itE = null;

		detTitle.text = string.Empty;
		detClass.text = string.Empty;
		detStats1.text = string.Empty;
		detStats2.text = string.Empty;
		detStats3.text = string.Empty;
		detStats4.text = string.Empty;
		detDetails.text = string.Empty;
		det_EfListTitle.SetActive (false);
		// Default title colour, replaced below by the quality colour or by item.itemColor for
		// equipment.
		detTitle.color = new Color (0.95f, 0.95f, 0.95f);

		// Removes old effect rows from the back, keeping detDetails. Destroy is deferred to the
		// end of the frame, so these children still count in EffectsContainer.childCount for the
		// rest of this call.
		for (int i = EffectsContainer.childCount - 1; i >= 0; i--) {
			if (EffectsContainer.GetChild (i) != detDetails.transform) {
				Destroy (EffectsContainer.GetChild (i).gameObject);
			}
		}
		// All quick slots start hidden; only a non-passive usable turns them back on further down.
		for (int i = 0; i < usSlots.Length; i++) {
			usSlots [i].gameObject.SetActive (false);
		}

		if (item != null) {
			detImage.gameObject.SetActive (true);
			CreateChildImage (detImage.transform, item.Icon);

			// The "lang" pref picks the text: 0 shows DescriptionEN and any other value shows
			// DescriptionRU. Either one being non-empty is enough to enter this branch.
			if (!string.IsNullOrEmpty (item.DescriptionRU) || !string.IsNullOrEmpty (item.DescriptionEN)) {
				detDetails.text = (FileBasedPrefs.GetInt ("lang", 0) == 0) ? item.DescriptionEN : item.DescriptionRU;
			}

			if (item is SO_ItemEquip) {
				Debug.Log ("itemRare1_" + (item as SO_ItemEquip).gender);
				string title = string.Empty;
				itE = (item as SO_ItemEquip);
				// Each of the four handled qualities picks its own localization prefix (itemRare1_
				// to itemRare4_) plus the item's gender, and a matching static title colour. The
				// quality line goes to detStats4 for weapons with a critical chance, because the
				// weapon stats can fill detStats3 with the critical line, and to detStats3 for
				// everything else. A quality with no case here leaves the title near-white and
				// writes no quality line.
				if (itE.Quality != Qualities.NONE) {
					switch (itE.Quality) {
					case Qualities.UNCOMMON2:
						if (item is SO_ItemWeapon && (item as SO_ItemWeapon).CriticalChance != 0) {
							detStats4.text = LanguageManager.Instance.GetTextValue ("itemQuality") + ": " + LanguageManager.Instance.GetTextValue ("itemRare1_" + (item as SO_ItemEquip).gender.ToString ());
						} else {
							detStats3.text = LanguageManager.Instance.GetTextValue ("itemQuality") + ": " + LanguageManager.Instance.GetTextValue ("itemRare1_" + (item as SO_ItemEquip).gender.ToString ());
						}
						detTitle.color = SO_ItemEquip.rare1_color;
						break;
					case Qualities.RARE3:
						if (item is SO_ItemWeapon && (item as SO_ItemWeapon).CriticalChance != 0) {
							detStats4.text = LanguageManager.Instance.GetTextValue ("itemQuality") + ": " + LanguageManager.Instance.GetTextValue ("itemRare2_" + (item as SO_ItemEquip).gender.ToString ());
						} else {
							detStats3.text = LanguageManager.Instance.GetTextValue ("itemQuality") + ": " + LanguageManager.Instance.GetTextValue ("itemRare2_" + (item as SO_ItemEquip).gender.ToString ());
						}
						detTitle.color = SO_ItemEquip.rare2_color;
						break;
					case Qualities.EPIC4:
						if (item is SO_ItemWeapon && (item as SO_ItemWeapon).CriticalChance != 0) {
							detStats4.text = LanguageManager.Instance.GetTextValue ("itemQuality") + ": " + LanguageManager.Instance.GetTextValue ("itemRare3_" + (item as SO_ItemEquip).gender.ToString ());
						} else {
							detStats3.text = LanguageManager.Instance.GetTextValue ("itemQuality") + ": " + LanguageManager.Instance.GetTextValue ("itemRare3_" + (item as SO_ItemEquip).gender.ToString ());
						}
						detTitle.color = SO_ItemEquip.rare3_color;
						break;
					case Qualities.LEGENDARY5:
						if (item is SO_ItemWeapon && (item as SO_ItemWeapon).CriticalChance != 0) {
							detStats4.text = LanguageManager.Instance.GetTextValue ("itemQuality") + ": " + LanguageManager.Instance.GetTextValue ("itemRare4_" + (item as SO_ItemEquip).gender.ToString ());
						} else {
							detStats3.text = LanguageManager.Instance.GetTextValue ("itemQuality") + ": " + LanguageManager.Instance.GetTextValue ("itemRare4_" + (item as SO_ItemEquip).gender.ToString ());
						}
						detTitle.color = SO_ItemEquip.rare4_color;
						break;
					}
				} else {
					// Items with no quality take their own colour for the title.
					detTitle.color = item.itemColor;
				}

				// Adds one row per effect. Weapons, bodies and helmets use their effects list.
				// Shields use their armor effects and fall back to their weapon effects only when
				// the armor list is null or empty.
				if (item is SO_ItemWeapon && (item as SO_ItemWeapon).effects.Count > 0) {
					foreach (ItemEffectWeapon effect in (item as SO_ItemWeapon).effects) {
						Instantiate (EffectGO, EffectsContainer).GetComponent<ItemEffectContainer> ().Initialize (effect);
					}
					det_EfListTitle.SetActive (true);
				} else if (item is SO_ItemBody && (item as SO_ItemBody).effects.Count > 0) {
					foreach (ItemEffectArmor effect in (item as SO_ItemBody).effects) {
						Instantiate (EffectGO, EffectsContainer).GetComponent<ItemEffectContainer> ().Initialize (effect);
					}
					det_EfListTitle.SetActive (true);
				} else if (item is SO_ItemHead && (item as SO_ItemHead).effects.Count > 0) {
					foreach (ItemEffectArmor effect in (item as SO_ItemHead).effects) {
						Instantiate (EffectGO, EffectsContainer).GetComponent<ItemEffectContainer> ().Initialize (effect);
					}
					det_EfListTitle.SetActive (true);
				} else if (item is SO_ItemShield) {
					if ((item as SO_ItemShield).effects != null && (item as SO_ItemShield).effects.Count > 0) {
						foreach (ItemEffectArmor effect in (item as SO_ItemShield).effects) {
							Instantiate (EffectGO, EffectsContainer).GetComponent<ItemEffectContainer> ().Initialize (effect);
						}
						det_EfListTitle.SetActive (true);
					} else if ((item as SO_ItemShield).effectsWeapon != null && (item as SO_ItemShield).effectsWeapon.Count > 0) {
						foreach (ItemEffectWeapon effect in (item as SO_ItemShield).effectsWeapon) {
							Instantiate (EffectGO, EffectsContainer).GetComponent<ItemEffectContainer> ().Initialize (effect);
						}
						det_EfListTitle.SetActive (true);
					}
				}


				// Moves the description text below the newly added effect rows.
				if (EffectsContainer.childCount > 0) {
					detDetails.transform.SetAsLastSibling ();
				}
				// Setting the fitter mode to a different value marks the layout dirty. Switching
				// to MinSize and back to PreferredSize forces the container to resize for the new
				// rows even though the final mode is unchanged.
				EffectsContainer.GetComponent<UnityEngine.UI.ContentSizeFitter> ().verticalFit = ContentSizeFitter.FitMode.MinSize;
				EffectsContainer.GetComponent<UnityEngine.UI.ContentSizeFitter> ().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

				//Название
					if (!string.IsNullOrEmpty (item.TitleEN)) {
						// A non-empty TitleEN means the item carries its own titles, chosen by the
						// "lang" pref. Otherwise the name comes from the localization key "item_"
						// plus Name.
						title += (FileBasedPrefs.GetInt ("lang", 0) == 0) ? item.TitleEN : item.TitleRU;
					} else {
						title += LanguageManager.Instance.GetTextValue ("item_" + item.Name);
					}
					// The first effect's TitleMod text in the current language is appended after a
					// space. Shields use armor effects before weapon effects, as in the row list
					// above.
					if (item is SO_ItemWeapon && (item as SO_ItemWeapon).effects != null && (item as SO_ItemWeapon).effects.Count > 0) {
						title += " " + ((FileBasedPrefs.GetInt ("lang", 0) == 0) ? (item as SO_ItemWeapon).effects [0].TitleMod_EN : (item as SO_ItemWeapon).effects [0].TitleMod_RU);
					} else if (item is SO_ItemBody && (item as SO_ItemBody).effects != null && (item as SO_ItemBody).effects.Count > 0) {
						title += " " + ((FileBasedPrefs.GetInt ("lang", 0) == 0) ? (item as SO_ItemBody).effects [0].TitleMod_EN : (item as SO_ItemBody).effects [0].TitleMod_RU);
					} else if (item is SO_ItemHead && (item as SO_ItemHead).effects != null && (item as SO_ItemHead).effects.Count > 0) {
						title += " " + ((FileBasedPrefs.GetInt ("lang", 0) == 0) ? (item as SO_ItemHead).effects [0].TitleMod_EN : (item as SO_ItemHead).effects [0].TitleMod_RU);
					} else if (item is SO_ItemShield && (item as SO_ItemShield).effects != null && (item as SO_ItemShield).effects.Count > 0) {
						title += " " + ((FileBasedPrefs.GetInt ("lang", 0) == 0) ? (item as SO_ItemShield).effects [0].TitleMod_EN : (item as SO_ItemShield).effects [0].TitleMod_RU);
					} else if (item is SO_ItemShield && (item as SO_ItemShield).effectsWeapon != null && (item as SO_ItemShield).effectsWeapon.Count > 0) {
						title += " " + ((FileBasedPrefs.GetInt ("lang", 0) == 0) ? (item as SO_ItemShield).effectsWeapon [0].TitleMod_EN : (item as SO_ItemShield).effectsWeapon [0].TitleMod_RU);
					}
					detTitle.text = title;

				// Every item reaching this branch is an SO_ItemEquip, so this class line is
				// overwritten with ItemPrice a little further down.
				detClass.text = LanguageManager.Instance.GetTextValue ("itemClass") + ": " + LanguageManager.Instance.GetTextValue ("itemClass_" + item.itemClass.ToString ());
			} else {
				// Non-equipment titles fall back to the "trash_" key instead of "item_".
				if (!string.IsNullOrEmpty (item.TitleEN)) {
					detTitle.text = (FileBasedPrefs.GetInt ("lang", 0) == 0) ? item.TitleEN : item.TitleRU;
				} else {
					detTitle.text = LanguageManager.Instance.GetTextValue ("trash_" + item.Name);
				}
				// Stacks show their size, so a stack of 3 gets " (x3)" added to its title.
				if (item is SO_ItemUsable && (item as SO_ItemUsable).count > 1) {
					detTitle.text += " (x" + (item as SO_ItemUsable).count + ")";
				}
			}

			// Default button set for any shown item; the class switch below hides or adds buttons.
			butEquip.gameObject.SetActive (true);
			butDrop.gameObject.SetActive (true);
			// Items marked unique never get a destroy button.
			butDestroy.gameObject.SetActive (!item.unique);
			butDestroyAll.gameObject.SetActive (false);
			// Counts bag entries that share the item's Name and are either non-equipment or of
			// quality NONE. With two plain copies of the same helmet in the bag the count is 2,
			// which enables destroy-all. An item with a quality forces the count to 1, so
			// destroy-all is never offered for it.
			int nameCount = 0;
			// Nulls are removed first because the loop reads Name from every entry.
			InventoryNormalize ();
			foreach(SO_Item listItem in character.inventory){
				if (listItem.Name == item.Name) {
					if (!(listItem is SO_ItemEquip) || (((listItem is SO_ItemEquip) && (listItem as SO_ItemEquip).Quality == Qualities.NONE)))
						nameCount++;
				}
			}
			if (item is SO_ItemEquip && (item as SO_ItemEquip).Quality != Qualities.NONE)
				nameCount = 1;
			// Destroy-all is only offered for a bag selection, never for an equipment slot.
			butDestroyAll.gameObject.SetActive (selectedIndex >= 0 && nameCount > 1);
			butSell.gameObject.SetActive (false);
			butUse.gameObject.SetActive (false);
			butDestroy.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("ui_itemDestroy");
			butDestroyAll.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("ui_itemDestroyAll");

			if (item is SO_ItemEquip) {
				// For equipment this replaces the class line set above with the item's price text.
				detClass.text = (item as SO_ItemEquip).ItemPrice;
			}

			switch (item.itemClass) {
			// Usables are consumed or slotted, not equipped or destroyed. Their up to four lines
			// (price, type, value, duration) take the first free line among detClass and detStats1
			// to detStats3. A non-passive potion with value 20 and no duration shows the price in
			// detClass, the type in detStats1 and "+20" in detStats2. A passive one with value 5
			// shows the value in detClass and the passive duration text in detStats1.
			case ItemsClasses.Usable:
				butEquip.gameObject.SetActive (false);
				butDestroy.gameObject.SetActive (false);
				butDestroyAll.gameObject.SetActive (false);

				if (!(item as SO_ItemUsable).passive) {
					detClass.text = LanguageManager.Instance.GetTextValue ("ui_price") + ": " + item.Price + " " + LanguageManager.Instance.GetTextValue ("ui_coins");
				}

				// The type line is only written when the localization key for the buff type
				// returns non-empty text.
				if (!(item as SO_ItemUsable).passive && !string.IsNullOrEmpty (LanguageManager.Instance.GetTextValue ("itemUsableTypes_" + (item as SO_ItemUsable).effect.buffType.ToString ()))) {
					if (detClass.text == string.Empty) {
						detClass.text = LanguageManager.Instance.GetTextValue ("itemUsable_type") + ": " + LanguageManager.Instance.GetTextValue ("itemUsableTypes_" + (item as SO_ItemUsable).effect.buffType.ToString ());
					} else
						detStats1.text = LanguageManager.Instance.GetTextValue ("itemUsable_type") + ": " + LanguageManager.Instance.GetTextValue ("itemUsableTypes_" + (item as SO_ItemUsable).effect.buffType.ToString ());
				} else
					detStats1.text = string.Empty;

				if ((item as SO_ItemUsable).effect.value != 0) {
					if (detClass.text == string.Empty) {
						detClass.text = LanguageManager.Instance.GetTextValue ("itemUsable_value") + ": +" + (item as SO_ItemUsable).effect.value;
					} else if (detStats1.text == string.Empty) {
						detStats1.text = LanguageManager.Instance.GetTextValue ("itemUsable_value") + ": +" + (item as SO_ItemUsable).effect.value;
					} else
						detStats2.text = LanguageManager.Instance.GetTextValue ("itemUsable_value") + ": +" + (item as SO_ItemUsable).effect.value;
				} else
					detStats2.text = string.Empty;

				if ((item as SO_ItemUsable).passive || (item as SO_ItemUsable).effect.time > 0) {
					if (detClass.text == string.Empty) {
						detClass.text = LanguageManager.Instance.GetTextValue ( "itemUsable_time") + ": "+ ((item as SO_ItemUsable).passive ? LanguageManager.Instance.GetTextValue ( "itemUsable_timePassive") : (item as SO_ItemUsable).effect.time.ToString());
					} else if (detStats1.text == string.Empty) {
						detStats1.text = LanguageManager.Instance.GetTextValue ( "itemUsable_time") + ": "+ ((item as SO_ItemUsable).passive ? LanguageManager.Instance.GetTextValue ( "itemUsable_timePassive") : (item as SO_ItemUsable).effect.time.ToString());
					} else if (detStats2.text == string.Empty) {
						detStats2.text = LanguageManager.Instance.GetTextValue ( "itemUsable_time") + ": "+ ((item as SO_ItemUsable).passive ? LanguageManager.Instance.GetTextValue ( "itemUsable_timePassive") : (item as SO_ItemUsable).effect.time.ToString());
					} else 
						detStats3.text = LanguageManager.Instance.GetTextValue ( "itemUsable_time") + ": "+ ((item as SO_ItemUsable).passive ? LanguageManager.Instance.GetTextValue ( "itemUsable_timePassive") : (item as SO_ItemUsable).effect.time.ToString());
				} else
					detStats3.text = string.Empty;

				// Only non-passive usables can be used or bound to quick slots, so only they get
				// the use button and the slot row.
				if (!(item as SO_ItemUsable).passive) {
					butUse.gameObject.SetActive (true);
					butUse.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("itemUsable_use");
					//Установка быстрых слотов
					for (int i = 0; i < usSlots.Length; i++) {
						// Shows only the first usablesSize slots. A bound slot gets its usable's
						// icon and count, and an empty one is made transparent with no count.
						usSlots [i].gameObject.SetActive (i < character.usablesSize);
						if (usSlots [i].gameObject.activeInHierarchy) {
							if (character.usables [i] != null) {
								(usSlots [i].transform.GetChild (1).GetComponentInChildren<Image> ()).color = Color.white;
								(usSlots [i].transform.GetChild (1).GetComponentInChildren<Image> ()).sprite = character.usables [i].Icon;
								(usSlots [i].transform.GetChild (2).GetComponentInChildren<Text> ()).text = character.usables [i].count.ToString ();
							} else {
								(usSlots [i].transform.GetChild (1).GetComponentInChildren<Image> ()).color = Color.clear;
								(usSlots [i].transform.GetChild (2).GetComponentInChildren<Text> ()).text = string.Empty;
							}
							// Highlights just the slot at curUsableIndex.
							if (i == curUsableIndex) {
								(usSlots [i].transform.GetChild (3).GetComponentInChildren<Image> ()).color = Color.white;
							} else {
								(usSlots [i].transform.GetChild (3).GetComponentInChildren<Image> ()).color = Color.clear;
							}
						}
					}

				}
				break;
			case ItemsClasses.Melee:
			case ItemsClasses.Distance:
				// Damage shows as "min-max". The comparison uses the mean of the min and max
				// differences to the equipped weapon. For a new 10-20 against an equipped 8-14,
				// the differences are 2 and 6, the mean is 4, and " (+4.0)" is added in green rich
				// text. A mean of zero adds nothing.
				detStats1.text = LanguageManager.Instance.GetTextValue ("itemStats_weaponDamage") + ": " + (item as SO_ItemWeapon)._damageMin.ToString () + "-" + (item as SO_ItemWeapon)._damageMax.ToString ();
				if (character.Weapon && selectedIndex >= 0) {
					float diffMin = (item as SO_ItemWeapon)._damageMin - character.Weapon._damageMin;
					float diffMax = (item as SO_ItemWeapon)._damageMax - character.Weapon._damageMax;
					bool plus = (diffMin + diffMax) / 2 > 0;

					if ((diffMin + diffMax) / 2 != 0) {
						detStats1.text += " " + ((plus) ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs ((diffMin + diffMax) / 2)).ToString ("F1") + ")</color>";
					}
				}

				if ((item as SO_ItemWeapon).SpeedAttack != 0) {
					// SpeedAttack is shown times 50 as a percent, so 1 shows "+50%" and -0.5 shows
					// "-25%". The critical line then goes to detStats3, or to detStats2 when there
					// is no speed line.
					detStats2.text = LanguageManager.Instance.GetTextValue ("itemStats_weaponSpeed") + ": " + ((item as SO_ItemWeapon).SpeedAttack > 0?"+":string.Empty) + ((item as SO_ItemWeapon).SpeedAttack*50).ToString() + "%";
					if (character.Weapon && selectedIndex >= 0 && (item as SO_ItemWeapon).SpeedAttack != character.Weapon.SpeedAttack) {
						detStats2.text += " " + (((item as SO_ItemWeapon).SpeedAttack > character.Weapon.SpeedAttack) ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs ((item as SO_ItemWeapon).SpeedAttack - character.Weapon.SpeedAttack)*50).ToString () + "%)</color>";
					}

					if ((item as SO_ItemWeapon).CriticalChance != 0) {
						detStats3.text = LanguageManager.Instance.GetTextValue ("itemStats_critical") + ": " + (item as SO_ItemWeapon).CriticalChance  + "%";
						if (character.Weapon && selectedIndex >= 0 && (item as SO_ItemWeapon).CriticalChance != character.Weapon.CriticalChance) {
							detStats3.text += " " + (((item as SO_ItemWeapon).CriticalChance > character.Weapon.CriticalChance) ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs ((item as SO_ItemWeapon).CriticalChance - character.Weapon.CriticalChance)).ToString () + ")</color>";
						}
					}
				} else if ((item as SO_ItemWeapon).CriticalChance != 0) {
					detStats2.text = LanguageManager.Instance.GetTextValue ("itemStats_critical") + ": " + (item as SO_ItemWeapon).CriticalChance + "%";
					if (character.Weapon && selectedIndex >= 0 && (item as SO_ItemWeapon).CriticalChance != character.Weapon.CriticalChance) {
						detStats2.text += " " + (((item as SO_ItemWeapon).CriticalChance > character.Weapon.CriticalChance) ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs ((item as SO_ItemWeapon).CriticalChance - character.Weapon.CriticalChance)).ToString () + "%)</color>";
					}
				}

				// Equipment sells for a tenth of its Price, the same amount SellThisButton pays
				// for an SO_ItemEquip.
				if (sell && FileBasedPrefs.GetInt("bld_trader", 0) >= 3) {
					butSell.gameObject.SetActive (true);
					butSell.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("itemStats_sell") + " (" + item.Price / 10 + " " + LanguageManager.Instance.GetTextValue ("ui_coins") + ")";
				}
				break;
			case ItemsClasses.Shield:
				// Armor is shown only for items in the Shield slot. DamageDefence is always shown
				// times 100 as a percent, so 0.35 reads "+35%".
				if ((item as SO_ItemEquip).EquipSlot == EquipmentSlots.Shield) {
					detStats1.text = LanguageManager.Instance.GetTextValue ("itemStats_armorDefence") + ": +" + (item as SO_ItemShield).Armor.ToString ();
					if (character.Shield && selectedIndex >= 0 && (item as SO_ItemShield).Armor != character.Shield.Armor) {
						detStats1.text += " " + (((item as SO_ItemShield).Armor > character.Shield.Armor) ? "<color=Green>(+" : "<color=Red>(-") + Mathf.Abs ((item as SO_ItemShield).Armor - character.Shield.Armor).ToString () + ")</color>";
					}
				}

				detStats2.text = LanguageManager.Instance.GetTextValue ("itemStats_shieldDamageDefence") + ": +" + ((item as SO_ItemShield).DamageDefence*100).ToString () + "%";
				if (character.Shield && selectedIndex >= 0 && (item as SO_ItemShield).DamageDefence != character.Shield.DamageDefence) {
					detStats2.text += " " + (((item as SO_ItemShield).DamageDefence > character.Shield.DamageDefence) ? "<color=Green>(+" : "<color=Red>(-") + (Mathf.Abs ((item as SO_ItemShield).DamageDefence - character.Shield.DamageDefence)*100).ToString ("F0") + "%)</color>";
				}

				if (sell && FileBasedPrefs.GetInt("bld_trader", 0) >= 3) {
					butSell.gameObject.SetActive (true);
					butSell.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("itemStats_sell") + " (" + item.Price / 10 + " " + LanguageManager.Instance.GetTextValue ("ui_coins") + ")";
				}
				break;

			case ItemsClasses.Arrow:
				// For a BERSERKER holding an off-hand weapon, the class line shows that weapon's
				// price text instead.
				if(character.charClass == CharacterClasses.BERSERKER && character.ShieldWeapon){
					detClass.text = character.ShieldWeapon.ItemPrice;
				}
				// Arrow items are read as SO_ItemShield. Their Armor value is shown as damage with
				// no decimals and compared against the equipped Shield.
				detStats1.text = LanguageManager.Instance.GetTextValue ("itemStats_weaponDamage") + ": " + (item as SO_ItemShield).Armor.ToString ("F0");
				if (character.Shield && selectedIndex >= 0 && (item as SO_ItemShield).Armor != character.Shield.Armor) {
					detStats1.text += " " + (((item as SO_ItemShield).Armor > character.Shield.Armor) ? "<color=Green>(+" : "<color=Red>(-") + Mathf.Abs ((item as SO_ItemShield).Armor - character.Shield.Armor).ToString () + ")</color>";
				}

				if (sell && FileBasedPrefs.GetInt("bld_trader", 0) >= 3) {
					butSell.gameObject.SetActive (true);
					butSell.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("itemStats_sell") + " (" + item.Price / 10 + " " + LanguageManager.Instance.GetTextValue ("ui_coins") + ")";
				}
				break;
			case ItemsClasses.Book:
				// Books are also read as SO_ItemShield. A non-zero Armor shows as max mana on
				// detStats1, and DamageDefence shows as a mana reduction percent. The reduction
				// takes detStats1 when Armor is zero and detStats2 otherwise, so a book with both
				// values uses two lines.
				detStats1.text = (item as SO_ItemShield).Armor != 0.0f ? (LanguageManager.Instance.GetTextValue ("itemStats_maxMana") + ": +" + (item as SO_ItemShield).Armor) : string.Empty;
				if (character.Shield && selectedIndex >= 0 && (item as SO_ItemShield).Armor != character.Shield.Armor) {
					detStats1.text += " " + (((item as SO_ItemShield).Armor > character.Shield.Armor) ? "<color=Green>(+" : "<color=Red>(-") + Mathf.Abs ((item as SO_ItemShield).Armor - character.Shield.Armor).ToString () + ")</color>";
				}
				if ((item as SO_ItemShield).Armor == 0.0f) {
					detStats1.text = (item as SO_ItemShield).DamageDefence != 0.0f ? (LanguageManager.Instance.GetTextValue ("itemStats_manaMod") + ": -" + ((item as SO_ItemShield).DamageDefence*100).ToString () + "%") : string.Empty;
					if (character.Shield && selectedIndex >= 0 && (item as SO_ItemShield).DamageDefence != character.Shield.DamageDefence) {
						detStats1.text += " " + (((item as SO_ItemShield).DamageDefence > character.Shield.DamageDefence) ? "<color=Green>(+" : "<color=Red>(-") + Mathf.Abs ((item as SO_ItemShield).DamageDefence - character.Shield.DamageDefence)*100 + "%)</color>";
					}
				} else {
					detStats2.text = (item as SO_ItemShield).DamageDefence != 0.0f ? (LanguageManager.Instance.GetTextValue ("itemStats_manaMod") + ": -" + ((item as SO_ItemShield).DamageDefence*100).ToString () + "%") : string.Empty;
					if (character.Shield && selectedIndex >= 0 && (item as SO_ItemShield).DamageDefence != character.Shield.DamageDefence) {
						detStats2.text += " " + (((item as SO_ItemShield).DamageDefence > character.Shield.DamageDefence) ? "<color=Green>(+" : "<color=Red>(-") + Mathf.Abs ((item as SO_ItemShield).DamageDefence - character.Shield.DamageDefence)*100 + "%)</color>";
					}
				}

				if (sell && FileBasedPrefs.GetInt("bld_trader", 0) >= 3) {
					butSell.gameObject.SetActive (true);
					butSell.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("itemStats_sell") + " (" + item.Price / 10 + " " + LanguageManager.Instance.GetTextValue ("ui_coins") + ")";
				}
				break;
			case ItemsClasses.Armor:
				// Body armor value on the first line and Speed as a percent on the second, each
				// compared against the equipped body when a bag slot is selected.
				detStats1.text = LanguageManager.Instance.GetTextValue ("itemStats_armorDefence") + ": +" + (item as SO_ItemBody).Armor.ToString ();
				if (character.Body && selectedIndex >= 0 && (item as SO_ItemBody).Armor != character.Body.Armor) {
					detStats1.text += " " + (((item as SO_ItemBody).Armor > character.Body.Armor) ? "<color=Green>(+" : "<color=Red>(-") + Mathf.Abs ((item as SO_ItemBody).Armor - character.Body.Armor).ToString () + ")</color>";
				}

				detStats2.text = LanguageManager.Instance.GetTextValue ("itemStats_weaponSpeed") + ": " + (item as SO_ItemBody).Speed + "%";
				if (character.Body && selectedIndex >= 0 && (item as SO_ItemBody).Speed != character.Body.Speed) {
					detStats2.text += " " + (((item as SO_ItemBody).Speed > character.Body.Speed) ? "<color=Green>(+" : "<color=Red>(-") + Mathf.Abs ((item as SO_ItemBody).Speed - character.Body.Speed).ToString () + "%)</color>";
				}

				if (sell && FileBasedPrefs.GetInt("bld_trader", 0) >= 3) {
					butSell.gameObject.SetActive (true);
					butSell.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("itemStats_sell") + " (" + item.Price / 10 + " " + LanguageManager.Instance.GetTextValue ("ui_coins") + ")";
				}
				break;
			case ItemsClasses.Helmet:
				detStats1.text = LanguageManager.Instance.GetTextValue ("itemStats_armorDefence") + ": +" + (item as SO_ItemHead).Armor.ToString ();
				if (character.Head && selectedIndex >= 0 && (item as SO_ItemHead).Armor != character.Head.Armor) {
					detStats1.text += " " + (((item as SO_ItemHead).Armor > character.Head.Armor) ? "<color=Green>(+" : "<color=Red>(-") + Mathf.Abs ((item as SO_ItemHead).Armor - character.Head.Armor).ToString () + ")</color>";
				}

				// FOW_main is shown as a quarter scale in percent: 3 reads 75%, and a difference
				// of 1 against the equipped helmet reads 25%.
				detStats2.text = LanguageManager.Instance.GetTextValue ("itemStats_helmetView") + ": " + ((float)(item as SO_ItemHead).FOW_main/4*100) + "%";
				if (character.Head && selectedIndex >= 0 && (item as SO_ItemHead).FOW_main != character.Head.FOW_main) {
					detStats2.text += " " + (((item as SO_ItemHead).FOW_main > character.Head.FOW_main) ? "<color=Green>(+" : "<color=Red>(-") + Mathf.Abs ((item as SO_ItemHead).FOW_main - character.Head.FOW_main)/4f*100f + "%)</color>";
				}
				if (sell && FileBasedPrefs.GetInt("bld_trader", 0) >= 3) {
					butSell.gameObject.SetActive (true);
					butSell.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("itemStats_sell") + " (" + item.Price / 10 + " " + LanguageManager.Instance.GetTextValue ("ui_coins") + ")";
				}
				break;
			// Amulets and rings get no stat lines and no sell button.
			case ItemsClasses.Amulet:
				break;
			case ItemsClasses.Ring:
				break;
			// Trash cannot be equipped and sells for half its Price whenever sell is true, with no
			// trader check.
			case ItemsClasses.Trash:
				detClass.text = (item as SO_ItemTrash).ItemPrice;
				butEquip.gameObject.SetActive (false);
				if (sell) {
					butSell.gameObject.SetActive (true);
					butSell.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("itemStats_sell") + " (" + item.Price / 2 + " " + LanguageManager.Instance.GetTextValue ("ui_coins") + ")";
				}
				break;
			}
			butDrop.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("itemDrop");
		} else {
			// With no item every action button and the icon are hidden, which is what a cleared
			// selection or cancel relies on.
			CreateChildImage (detImage.transform, null);
			butEquip.gameObject.SetActive (false);
			butDrop.gameObject.SetActive (false);
			butSell.gameObject.SetActive (false);
			butUse.gameObject.SetActive (false);
			butDestroy.gameObject.SetActive (false);
			butDestroyAll.gameObject.SetActive (false);
			detImage.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Removes null entries from the bag, walking backwards so indices still to be checked do not
	/// shift. When the removed entry is the selected one, selectedIndex steps back by one.
	/// </summary>
	public void InventoryNormalize(){
		if (character.inventory.Count > 0) {
			for (int i = character.inventory.Count - 1; i >= 0; i--) {
				if (character.inventory [i] == null) {
					if (selectedIndex == i)
						selectedIndex--;
					character.inventory.RemoveAt (i);
				}
			}
		}
	}

	/// <summary>
	/// Maps a speed value to a localized word. The bounds are exclusive upper limits: -3 is very
	/// slow, -1 slow, 1 normal, and 2.5 or more fast.
	/// </summary>
	string StatsSpeed(float value){
		if (value < -2.5f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_speedVerySlow");
		} else if (value < 0f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_speedSlow");
		} else if (value < 2.5f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_speedNormal");
		} else {
			return LanguageManager.Instance.GetTextValue ("itemStats_speedFast");
		}
	}

	/// <summary>
	/// Maps a view value to a word in steps of 2.5: below 2.5 little, below 5 normal, below 7.5
	/// large, anything else giant.
	/// </summary>
	string StatsView(float value){
		if (value < 2.5f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_viewLittle");
		} else if (value < 5f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_viewNormal");
		} else if (value < 7.5f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_viewLarge");
		} else {
			return LanguageManager.Instance.GetTextValue ("itemStats_viewGiant");
		}
	}

	/// <summary>
	/// Maps a block fraction to a word. For example, 0.6 is middle and 0.85 falls into the very
	/// high band.
	/// </summary>
	string StatsBlock(float value){
		if (value < 0.5f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_blockLow");
		} else if (value < 0.7f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_blockMiddle");
		} else if (value < 0.85f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_blockHight");
		} else { 
			return LanguageManager.Instance.GetTextValue ("itemStats_blockVeryHight");
		}
	}

	/// <summary>
	/// Maps a critical chance to one of five words. Exactly 5 is already normal because the low
	/// band stops below 5.
	/// </summary>
	string StatsCritical(float value){
		if (value < 2f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_critVeryLow");
		} else if (value < 5f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_critLow");
		} else if (value < 8f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_critNormal");
		} else if (value < 12f) {
			return LanguageManager.Instance.GetTextValue ("itemStats_critHight");
		} else {
			return LanguageManager.Instance.GetTextValue ("itemStats_critVeryHight");
		}
	}

	/// <summary>
	/// Ensures parent has one child Image used as its icon. The child is created on the first call,
	/// stretched with a 25-unit inset for equipment slots or 12 units otherwise, and reused later.
	/// The inset is only set at creation, so mainEquip has no effect on later calls. A null icon
	/// makes the image transparent and clears any count text; otherwise the icon is shown grey with
	/// its stack count when above one.
	/// </summary>
	void CreateChildImage(Transform parent, Sprite icon, bool mainEquip = false, SO_ItemUsable itU = null){
		GameObject childGO;
		if (parent.childCount == 0) {
			childGO = new GameObject ();
			childGO.transform.SetParent (parent);
			// Adding a RectTransform to a new GameObject replaces its plain Transform, which the
			// anchor and offset setup below needs.
			childGO.AddComponent<RectTransform> ();
			childGO.GetComponent<RectTransform> ().anchorMin = Vector2.zero;
			childGO.GetComponent<RectTransform> ().anchorMax = Vector2.one;
			if (mainEquip) {
				childGO.GetComponent<RectTransform> ().offsetMin = new Vector2 (25, 25);
				childGO.GetComponent<RectTransform> ().offsetMax = new Vector2 (-25, -25);
			} else {
				childGO.GetComponent<RectTransform> ().offsetMin = new Vector2 (12, 12);
				childGO.GetComponent<RectTransform> ().offsetMax = new Vector2 (-12, -12);
			}
			childGO.AddComponent<Image> ();
			childGO.AddComponent<Outline> ();
		} else {
			childGO = parent.GetChild (0).gameObject;
		}
		if (icon == null) {
			// Full transparency hides the slot without destroying the child, so the next call can
			// reuse it.
			childGO.GetComponent<Image> ().color = new Color (0, 0, 0, 0);
			if (childGO.GetComponentInChildren<Text> ())
				childGO.GetComponentInChildren<Text> ().text = string.Empty;
		} else {
			// The three-argument Color has alpha 1, so the icon is fully opaque and tinted grey.
			childGO.GetComponent<Image> ().color = new Color (Color.grey.r, Color.grey.g, Color.grey.b);
			childGO.GetComponent<Image> ().sprite = icon;
			// A stack of 3 gets the count prefab (once) and shows "3". When the stack later drops
			// to 1, the text is emptied but the prefab object stays.
			if (childGO.GetComponentInChildren<Text> ()) {
				childGO.GetComponentInChildren<Text> ().text = string.Empty;
			} else if (itU && itU.count > 1) {
				Instantiate(itemSlotCount, childGO.transform);
			}
				
			if (itU && itU.count > 1) {
				childGO.GetComponentInChildren<Text> ().text = itU.count.ToString ();
			} else if (childGO.GetComponentInChildren<Text> ()) {
				childGO.GetComponentInChildren<Text> ().text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Drops the selected bag entry, or the item in the selected equipment slot. It does nothing
	/// while the drop button is not interactable or the bag index is out of range.
	/// </summary>
	public void DropItemButton(){ //Кнопка для выбрасывания вещей
		if (!butDrop.interactable)
			return;
		if (selectedIndex >= 0) {
			if (character.inventory.Count > selectedIndex) {
				Drop (character.inventory [selectedIndex]);
			}
		} else {
			switch (selectedIndex) {
			case -1: //Кольцо
				Drop (character.Ring);
				break;
			case -2: //Шапка
				Drop (character.Head);
				break;
			case -3: //Амулет
				Drop (character.Amulet);
				break;
			case -4: //Щит
				Drop (character.Shield);
				break;
			case -5: //Броня
				Drop (character.Body);
				break;
			case -6: //Оружие
				Drop (character.Weapon);
				break;
			}
		}
	}

	/// <summary>
	/// Sells the selected bag entry: trash pays half its Price, equipment a tenth, and other types
	/// pay nothing. A usable loses one from its stack and leaves the bag only at zero; anything
	/// else is removed at once. The stat refresh and coin animation run even when the selection is
	/// an equipment slot and nothing was sold.
	/// </summary>
	public void SellThisButton(){ //Кнопка для продажи вещей
		if (selectedIndex >= 0) {
			if (character.inventory.Count > selectedIndex) {
				if (character.inventory[selectedIndex] is SO_ItemTrash) {
					GM.AddMoney (character.inventory[selectedIndex].Price / 2, true);
				} else if (character.inventory[selectedIndex] is SO_ItemEquip) {
					GM.AddMoney (character.inventory[selectedIndex].Price / 10, true);
				}

				if (character.inventory [selectedIndex] is SO_ItemUsable)
					(character.inventory [selectedIndex] as SO_ItemUsable).count--;
				if (!(character.inventory [selectedIndex] is SO_ItemUsable) || (character.inventory [selectedIndex] as SO_ItemUsable).count == 0)
					character.inventory.RemoveAt (selectedIndex);
				
				DisplayInventory (character.inventory);
				if (SFX && SellSound)
					SFX.PlaySFX (SellSound, SFX.transform.position);
			}
		}
		UpdateStats ();
		anim_Coins.SetTrigger ("UP");
	}

	/// <summary>
	/// Spawns item as a world drop at the player's position, then removes it from the Character. A
	/// usable stack above one only loses one unit and stays selected in the redraw; otherwise the
	/// entry leaves the bag. Equipment is cleared from its slot when selectedIndex is negative.
	/// </summary>
	private void Drop(SO_Item item){
		GameObject dItem = item.CreateDrop (character.transform.position);
		bool usableColor = false;

		if (item is SO_ItemUsable) {
			if ((item as SO_ItemUsable).count > 1) {
				(item as SO_ItemUsable).count--;
				usableColor = true;
			} else
				character.inventory.Remove (item);
			
			// For a passive usable the effect it granted is removed. If the Character still
			// reports a buff of the same type through InventoryGetBuffs, that buff is added back.
			if ((item as SO_ItemUsable).passive) {
				Debug.Log ("Removed effect: " + (item as SO_ItemUsable).effect.buffType.ToString () + ", value: " + (item as SO_ItemUsable).effect.value);
				character.RemoveEffect ((item as SO_ItemUsable).effect);
				if (character.InventoryGetBuffs ((item as SO_ItemUsable).effect.buffType) != null) {
					Debug.Log ("Added effect: " + character.InventoryGetBuffs ((item as SO_ItemUsable).effect.buffType) + ", value: " + character.InventoryGetBuffs ((item as SO_ItemUsable).effect.buffType).value);
					character.AddEffect (character.InventoryGetBuffs ((item as SO_ItemUsable).effect.buffType), true);
				}
			} else {
				for (int i = 0; i < character.usables.Length; i++) {
					// A quick slot is cleared only when its last unit leaves the bag, so a stack
					// that went from 2 to 1 keeps its slot.
					if (character.usables [i] == item && !character.inventory.Contains (item))
						character.usables [i] = null;
				}
			}
		}
		// A bag selection removes non-usables here; usables were already handled above. Ring and
		// amulet are matched by reference, the other slots by the item's type.
		if (selectedIndex >= 0) {
			if (!(item is SO_ItemUsable))
				character.inventory.Remove (item);
		} else if (item == character.Ring) {
			character.Ring = null;
		} else if (item is SO_ItemHead) {
			character.Head = null;
		} else if (item == character.Amulet) {
			character.Amulet = null;
		} else if (item is SO_ItemShield) {
			character.Shield = null;
		} else if (item is SO_ItemBody) {
			character.Body = null;
		} else if ((item is SO_ItemWeapon)) {
			character.Weapon = null;
		}
		// The drop is flagged as the player's own and started through its NotActive coroutine, run
		// on this component.
		dItem.GetComponent<ItemDrop> ().isPlayerDrop = true;
		dItem.GetComponent<ItemDrop> ().Init (1);
		StartCoroutine (dItem.GetComponent<ItemDrop> ().NotActive ());
		character.EquipCheckDefaults ();
		DisplayInventory (character.inventory, usableColor ? item : null);
	}

	/// <summary>
	/// Consumes one unit of the selected usable and applies its effect. It lowers the pref counter
	/// named after the item, but never below 1, and clears the first quick slot holding this object
	/// once the stack reaches zero. The selected bag entry must be an SO_ItemUsable, since every
	/// access goes through an as-cast.
	/// </summary>
	public void UseItem(){
		if (selectedIndex >= 0) {
			bool usableColor = false;
			character.AddEffect ((character.inventory [selectedIndex] as SO_ItemUsable).effect, true);
			if (SFX && (character.inventory [selectedIndex] as SO_ItemUsable).useSound) {
				SFX.PlaySFX ((character.inventory [selectedIndex] as SO_ItemUsable).useSound, SFX.transform.position);
			}
			// The pref named by the item's Name is only decremented while above 1, so a stored
			// value of 1 stays 1.
			if (FileBasedPrefs.GetInt (character.inventory [selectedIndex].Name, 0) > 1){
				FileBasedPrefs.SetInt (character.inventory [selectedIndex].Name, FileBasedPrefs.GetInt (character.inventory [selectedIndex].Name, 0) - 1);
			}
			(character.inventory [selectedIndex] as SO_ItemUsable).count--;

			// Only the first quick slot holding this exact object is cleared, and only once its
			// count has reached zero.
			if (character.usables.Length > 0) {
				for (int i = 0; i < character.usables.Length; i++) {
					if (character.usables [i] == (character.inventory [selectedIndex] as SO_ItemUsable) && character.usables [i].count == 0) {
						character.usables [i] = null;
						break;
					}
				}
			}
			// An empty stack leaves the bag. Otherwise the same index still holds the item, so the
			// redraw can keep it selected.
			if ((character.inventory [selectedIndex] as SO_ItemUsable).count == 0) {
				character.inventory.RemoveAt (selectedIndex);
			} else
				usableColor = true;

			DisplayInventory (character.inventory, usableColor?character.inventory[selectedIndex]:null);
			UpdateStats ();
		}
	}

	/// <summary>
	/// Binds the selected usable to quick slot index, or unbinds it when that slot already holds
	/// it. Binding first clears the item from every other slot, so one usable occupies at most one
	/// slot. All slot visuals are then redrawn the same way DisplayItemDetails does.
	/// </summary>
	public void SetUsableSlotButton(int index){
		if (character.usables [index] == character.inventory [selectedIndex]) {
			character.usables [index] = null;
			(usSlots [index].transform.GetChild (1).GetComponent<Image> ()).color = Color.clear;
			(usSlots [index].transform.GetChild (2).GetComponentInChildren<Text> ()).text = string.Empty;
		} else {
			for (int i = 0; i < usSlots.Length; i++) {
				if (i < character.usables.Length && character.usables [i] == character.inventory [selectedIndex]) {
					character.usables [i] = null;
				}
			}
			character.usables [index] = (character.inventory [selectedIndex] as SO_ItemUsable);
			(usSlots [index].transform.GetChild (1).GetComponent<Image> ()).sprite = character.inventory [selectedIndex].Icon;
			(usSlots [index].transform.GetChild (2).GetComponentInChildren<Text> ()).text = character.usables [index].count.ToString ();
		}

		// Redraws every quick slot so that a slot cleared by the move above shows empty.
		for (int i = 0; i < usSlots.Length; i++) {
			usSlots [i].gameObject.SetActive (i < character.usablesSize);
			if (usSlots [i].gameObject.activeInHierarchy) {
				if (character.usables [i] != null) {
					(usSlots [i].transform.GetChild (1).GetComponentInChildren<Image> ()).color = Color.white;
					(usSlots [i].transform.GetChild (1).GetComponentInChildren<Image> ()).sprite = character.usables [i].Icon;
					(usSlots [i].transform.GetChild (2).GetComponentInChildren<Text> ()).text = character.usables [i].count.ToString ();
				} else {
					(usSlots [i].transform.GetChild (1).GetComponentInChildren<Image> ()).color = Color.clear;
					(usSlots [i].transform.GetChild (2).GetComponentInChildren<Text> ()).text = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Unequips the item in slot by pointing selectedIndex at the matching negative code and
	/// running EquipThisItemButton. Arrows and Book share the shield code, and Bow and Staff share
	/// the weapon code. The previous selection is restored afterwards; a slot with no case here
	/// keeps the old selectedIndex for the call.
	/// </summary>
	public void UnequipItem(EquipmentSlots slot){
		int save = selectedIndex;
		switch (slot) {
		case EquipmentSlots.Ring1: //Кольцо
			selectedIndex = -1;
			break;
		case EquipmentSlots.Head: //Шапка
			selectedIndex = -2;
			break;
		case EquipmentSlots.Amulet: //Амулет
			selectedIndex = -3;
			break;
		case EquipmentSlots.Shield: //Щит
		case EquipmentSlots.Arrows: //Щит
		case EquipmentSlots.Book: //Щит
			selectedIndex = -4;
			break;
		case EquipmentSlots.Body: //Броня
			selectedIndex = -5;
			break;
		case EquipmentSlots.Weapon: //Оружие
		case EquipmentSlots.Bow: //Оружие
		case EquipmentSlots.Staff: //Оружие
			selectedIndex = -6;
			break;
		}
		EquipThisItemButton ();
		selectedIndex = save;
	}

	/// <summary>
	/// Equips a fresh ItemCopy of item by appending it to the bag, selecting its new last index and
	/// running EquipThisItemButton. The previous selection is then restored. The Character is found
	/// through PlayerController when the screen has not been initialised.
	/// </summary>
	public void EquipItem(SO_ItemEquip item){
		int save = selectedIndex;
		if (character == null) {
			character = GameObject.FindObjectOfType<PlayerController> ().GetComponent<Character> ();
		}

		character.inventory.Add(character.ItemCopy (item));
		selectedIndex = character.inventory.Count - 1;

		EquipThisItemButton ();
		if (GM == null) {
			character = null;
		}
		selectedIndex = save;
	}

	/// <summary>
	/// Equips or unequips according to selectedIndex. For a bag selection it swaps the item into
	/// its equipment field: an occupied field sends the old item into the same bag index and tells
	/// the Character to unequip it, while an empty field removes the entry from the bag. For a
	/// negative selection it moves the equipped item back to the bag as a copy when there is room,
	/// or drops it otherwise. It then refreshes defaults, the screen and the stats.
	/// </summary>
	public void EquipThisItemButton(){
		if (selectedIndex >= 0) {
			character.EquipItem (character.inventory [selectedIndex] as SO_ItemEquip);
			// Slots with no case in this switch change no equipment field.
			switch ((character.inventory [selectedIndex] as SO_ItemEquip).EquipSlot) {
			case EquipmentSlots.Head:
				if (character.Head) {
					SO_ItemHead tempItem = character.Head;
					character.Head = (character.inventory [selectedIndex] as SO_ItemHead);
					character.equiped.Add ((character.inventory [selectedIndex] as SO_ItemEquip));
					character.inventory [selectedIndex] = tempItem;
					character.UnequipItem (tempItem);
				} else {
					character.Head = (character.inventory [selectedIndex] as SO_ItemHead);
					character.equiped.Add ((character.inventory [selectedIndex] as SO_ItemEquip));
					character.inventory.RemoveAt (selectedIndex);
				}
				break;
			case EquipmentSlots.Weapon:
				if (character.Weapon) {
					// A BERSERKER who already holds a weapon puts the new one in the off hand.
					// ShieldTemp is a runtime SO_ItemShield in the Arrows slot, initialised from
					// that weapon and placed in Shield, while ShieldWeapon keeps the weapon
					// itself. If the off hand was taken, the previous ShieldWeapon returns to the
					// bag index.
					if (character.charClass == CharacterClasses.BERSERKER) {
						print ("Если Берсерк пытается взять оружие, когда в правой руке уже есть одно");
						if (!character.ShieldTemp) {
							character.ShieldTemp = ScriptableObject.CreateInstance<SO_ItemShield> ();
							character.ShieldTemp.EquipSlot = EquipmentSlots.Arrows;
						}
						if (character.Shield) { //...и вторая рука занята, то оно заменяется
							SO_ItemWeapon tempBerk = character.ShieldWeapon;
							character.ShieldWeapon = (character.inventory [selectedIndex] as SO_ItemWeapon);
							character.ShieldTemp.Init ((character.inventory [selectedIndex] as SO_ItemWeapon));
							character.Shield = character.ShieldTemp;
							character.equiped.Add ((character.inventory [selectedIndex] as SO_ItemEquip));
							character.inventory [selectedIndex] = tempBerk;
							print ("...и вторая рука занята, то оно заменяется");
							character.UnequipItem (tempBerk);
						} else { //...вторая рука свободна, и создается клон этого оружия с половиной урона
							character.ShieldTemp.Init ((character.inventory [selectedIndex] as SO_ItemWeapon));
							character.ShieldWeapon = (character.inventory [selectedIndex] as SO_ItemWeapon);
							character.Shield = character.ShieldTemp;
							character.equiped.Add (character.ShieldTemp);
							character.inventory.RemoveAt (selectedIndex);
							print ("...вторая рука свободна, и создается клон этого оружия с половиной урона");
						}
						//Эквип предметов
						character.EquipItem (character.Weapon);
						character.EquipItem (character.ShieldTemp);
					} else {
						print ("...основная рука свободная и оружие берется как обычно");
						SO_ItemWeapon tempWpn = character.Weapon;
						character.Weapon = (character.inventory [selectedIndex] as SO_ItemWeapon);
						character.equiped.Add ((character.inventory [selectedIndex] as SO_ItemEquip));
						character.inventory [selectedIndex] = tempWpn;
						character.UnequipItem (tempWpn);
					}
				} else {
					character.Weapon = (character.inventory [selectedIndex] as SO_ItemWeapon);
					character.equiped.Add ((character.inventory [selectedIndex] as SO_ItemEquip));
					character.inventory.RemoveAt (selectedIndex);
				}
				break;
			case EquipmentSlots.Body:
				if (character.Body) {
					SO_ItemBody tempItem = character.Body;
					character.Body = (character.inventory [selectedIndex] as SO_ItemBody);
					character.equiped.Add ((character.inventory [selectedIndex] as SO_ItemEquip));
					character.inventory [selectedIndex] = tempItem;
					character.UnequipItem (tempItem);
				} else {
					character.Body = (character.inventory [selectedIndex] as SO_ItemBody);
					character.equiped.Add ((character.inventory [selectedIndex] as SO_ItemEquip));
					character.inventory.RemoveAt (selectedIndex);
				}
				break;
			case EquipmentSlots.Shield:
			case EquipmentSlots.Arrows:
			case EquipmentSlots.Book:
				if (character.Shield) {
					SO_ItemShield tempItem = character.Shield;
					character.Shield = (character.inventory [selectedIndex] as SO_ItemShield);
					character.equiped.Add ((character.inventory [selectedIndex] as SO_ItemEquip));
					character.inventory [selectedIndex] = tempItem;
					character.UnequipItem (tempItem);
				} else {
					character.Shield = (character.inventory [selectedIndex] as SO_ItemShield);
					character.equiped.Add ((character.inventory [selectedIndex] as SO_ItemEquip));
					character.inventory.RemoveAt (selectedIndex);
				}
				break;
			}
		} else {
			// An unequipped item returns to the bag only while the bag is below capacity (invSize
			// plus inv_mod). With a full bag it goes through Drop, which spawns it in the world
			// and clears the slot.
			SO_ItemEquip tempItem;
			switch (selectedIndex) {
			case -1: //Кольцо
				tempItem = character.Ring;
				if (character.inventory.Count < (int)character.invSize + character.inv_mod) {
					character.inventory.Add (character.ItemCopy (character.Ring));
					character.equiped.Remove (character.Ring);
					character.Ring = null;
				} else {
					Drop (character.Ring);
				}
				break;
			case -2: //Шапка
				tempItem = character.Head;
				if (character.inventory.Count < (int)character.invSize + character.inv_mod) {
					character.inventory.Add (character.ItemCopy (character.Head));
					character.equiped.Remove (character.Head);
					character.Head = null;
				} else {
					Drop (character.Head);
				}
				break;
			case -3: //Амулет
				tempItem = character.Amulet;
				if (character.inventory.Count < (int)character.invSize + character.inv_mod) {
					character.inventory.Add (character.ItemCopy (character.Amulet));
					character.equiped.Remove (character.Amulet);
					character.Amulet = null;
				} else {
					Drop (character.Amulet);
				}
				break;
			case -4: //Щит
				tempItem = character.Shield;
				if (character.inventory.Count < (int)character.invSize + character.inv_mod) {
					// For a BERSERKER the bag receives a copy of the real off-hand weapon, not the
					// ShieldTemp wrapper, and both fields are cleared.
					if(character.charClass == CharacterClasses.BERSERKER){
						character.inventory.Add (character.ItemCopy(character.ShieldWeapon));
						character.equiped.Remove (character.Shield);
						character.ShieldWeapon = null;
						character.Shield = null;
					} else {
						character.inventory.Add (character.ItemCopy(character.Shield));
						character.equiped.Remove (character.Shield);
						character.Shield = null;
					}
				} else {
					Drop (character.Shield);
				}
				break;
			case -5: //Броня
				tempItem = character.Body;
				if (character.inventory.Count < (int)character.invSize + character.inv_mod) {
					character.inventory.Add (character.ItemCopy(character.Body));
					character.equiped.Remove (character.Body);
					character.Body = null;
				} else {
					Drop (character.Body);
				}
				break;
			// default covers -6 and any other negative code, so they all act on the weapon.
			default: //Оружие
				tempItem = character.Weapon;
				if (character.inventory.Count < (int)character.invSize + character.inv_mod) {
					character.inventory.Add (character.ItemCopy(character.Weapon));
					character.equiped.Remove (character.Weapon);
					character.Weapon = null;
				} else {
					Drop (character.Weapon);
				}
				break;
			}
			character.UnequipItem (tempItem);
			character.EquipItem (null);
		}
		character.EquipCheckDefaults ();
		DisplayInventory (character.inventory);

		UpdateStats ();
		// After a swap the same bag index holds the previously equipped item, so reselecting it
		// shows that item's details. After a plain equip it shows whatever moved into that index,
		// or clears the panel.
		if (selectedIndex >= 0)
			OnSlotDown (selectedIndex);
	}

	/// <summary>
	/// Resolves the selection like GetItem, then gathers every bag entry with the same Name that is
	/// non-equipment or of quality NONE. For a bag selection the result includes the selected entry
	/// itself; for an equipment slot it holds only bag entries.
	/// </summary>
	private List<SO_Item> GetItemsALL(){
		SO_Item item = null;
		if (selectedIndex >= 0) {
			if (character.inventory.Count > selectedIndex) {
				item = character.inventory [selectedIndex];
			}
		} else {
			switch (selectedIndex) {
			case -1: //Кольцо
				item = character.Ring;
				break;
			case -2: //Шапка
				item = character.Head;
				break;
			case -3: //Амулет
				item = character.Amulet;
				break;
			case -4: //Щит
				item = character.Shield;
				break;
			case -5: //Броня
				item = character.Body;
				break;
			case -6: //Оружие
				item = character.Weapon;
				break;
			}
		}
		List<SO_Item> items = new List<SO_Item> ();
		foreach (SO_Item listItem in character.inventory) {
			if (listItem.Name == item.Name) {
				if (!(listItem is SO_ItemEquip) || ((listItem is SO_ItemEquip) && (listItem as SO_ItemEquip).Quality == Qualities.NONE))
					items.Add (listItem);
			}
		}
		return items;
	}

	/// <summary>
	/// Turns selectedIndex into the selected item. It returns null for a bag index past the end of
	/// the list or for a negative code outside -1 to -6.
	/// </summary>
	private SO_Item GetItem(){
		SO_Item item = null;
		if (selectedIndex >= 0) {
			if (character.inventory.Count > selectedIndex) {
				item = character.inventory [selectedIndex];
			}
		} else {
			switch (selectedIndex) {
			case -1: //Кольцо
				item = character.Ring;
				break;
			case -2: //Шапка
				item = character.Head;
				break;
			case -3: //Амулет
				item = character.Amulet;
				break;
			case -4: //Щит
				item = character.Shield;
				break;
			case -5: //Броня
				item = character.Body;
				break;
			case -6: //Оружие
				item = character.Weapon;
				break;
			}
		}
		return item;
	}

	/// <summary>
	/// Opens the destroy confirmation for one item and states the refund range DestroyThis will
	/// pay. Equipment pays 5% to 30% of a fifth of Price, and other items 5% to 30% of Price,
	/// truncated to whole coins. Equipment at Price 1000 gives 200 and a range of 10 to 60; other
	/// items at Price 40 give 2 to 12.
	/// </summary>
	public void DestroyWarningButton(){
		if (!butDestroy.interactable)
			return;
		DestroyWarning.SetActive (true);
		destroyAll = false;
		SO_Item item = GetItem ();
		if (item is SO_ItemEquip) {
			DestroyWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("ui_doYouWantDestroy1") + " " + ((int)((item.Price / 5)*0.05f)).ToString () + " " + LanguageManager.Instance.GetTextValue ("ui_doYouWantDestroy2") + " " + ((int)((item.Price / 5)*0.3f)).ToString () + " " + LanguageManager.Instance.GetTextValue ("ui_coins");
		} else {
			DestroyWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("ui_doYouWantDestroy1") + " " + ((int)(item.Price*0.05f)).ToString () + " " + LanguageManager.Instance.GetTextValue ("ui_doYouWantDestroy2") + " " + ((int)(item.Price*0.3f)).ToString () + " " + LanguageManager.Instance.GetTextValue ("ui_coins");
		}
	}

	/// <summary>
	/// Opens the confirmation for every matching copy from GetItemsALL and sums the same per-item
	/// ranges. The first item's type picks the formula for all of them. Two plain equipment copies
	/// at Price 500 give 5 to 30 each, shown as 10 to 60.
	/// </summary>
	public void DestroyALL_WarningButton(){
		DestroyWarning.SetActive (true);
		destroyAll = true;
		List<SO_Item> items = GetItemsALL ();
		float cost_min = 0;
		float cost_max = 0;
		if (items [0] is SO_ItemEquip) {
			foreach (SO_Item item in items) {
					cost_min += ((item.Price / 5)*0.05f);
					cost_max += ((item.Price / 5)*0.3f);
			}
		} else {
			foreach (SO_Item item in items) {
				cost_min += ((item.Price)*0.05f);
				cost_max += ((item.Price)*0.3f);
			}
		}

		DestroyWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("ui_doYouWantDestroy1ALL") + " " + ((int)cost_min).ToString () + " " + LanguageManager.Instance.GetTextValue ("ui_doYouWantDestroy2ALL") + " " + ((int)cost_max).ToString () + " " + LanguageManager.Instance.GetTextValue ("ui_coins");
	}

	/// <summary>
	/// Carries out the pending destroy chosen by destroyAll, then refreshes defaults and redraws
	/// the screen with no item selected. In destroy-all mode each item's index is looked up again
	/// just before removal, because every RemoveAt shifts the entries after it.
	/// </summary>
	public void DestroyWarningConfirm(){
		if (!butDestroy.interactable)
			return;
		if (destroyAll) {
			List<SO_Item> items = GetItemsALL ();
			foreach (SO_Item item in items) {
				DestroyThis (item, character.inventory.IndexOf(item));
			}
		} else {
			// A single destroy passes selectedIndex through, so a negative code clears the
			// matching equipment slot instead of a bag entry.
			SO_Item item = GetItem ();
			DestroyThis (item, selectedIndex);
		}
		character.EquipCheckDefaults ();
		DisplayInventory (character.inventory);
		if (SFX && SellSound)
			SFX.PlaySFX (SellSound, SFX.transform.position);
	}

	/// <summary>
	/// Pays a random refund in the same range the warning showed and removes item, either at bag
	/// index or from the equipment slot named by a negative code. Random.Range on floats can return
	/// either bound, and the int cast truncates the result. Stats and the coin animation refresh on
	/// every call, so destroy-all triggers them once per item.
	/// </summary>
	private void DestroyThis(SO_Item item, int index){
		if (item is SO_ItemEquip) {
			GM.AddMoney ((int)Random.Range ((item.Price / 5)*0.05f, (item.Price / 5)*0.3f), true);
		} else {
			GM.AddMoney ((int)Random.Range (item.Price*0.05f, item.Price*0.3f), true);
		}
		if (index >= 0) {
			if (character.inventory.Count > index) {
				character.inventory.RemoveAt (index);
			}
		} else {
			switch (index) {
			case -1: //Кольцо
				character.Ring = null;
				break;
			case -2: //Шапка
				character.Head = null;
				break;
			case -3: //Амулет
				character.Amulet = null;
				break;
			case -4: //Щит
				// A BERSERKER's off hand holds a weapon behind the shield wrapper, so ShieldWeapon
				// is cleared along with Shield.
				if(character.charClass == CharacterClasses.BERSERKER && character.Shield != null){
					character.ShieldWeapon = null;
				}
				character.Shield = null;
				break;
			case -5: //Броня
				character.Body = null;
				break;
			case -6: //Оружие
				character.Weapon = null;
				break;
			}
		}

		UpdateStats ();
		anim_Coins.SetTrigger ("UP");
	}

	/// <summary>
	/// Redrawing with no current item hides the warning panel and clears the details and buttons.
	/// </summary>
	public void DestroyWarningCancel(){
		DisplayInventory (character.inventory);
	}
}
