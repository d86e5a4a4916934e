/*
 * Switches the inventory tabs and maps gamepad-only buttons onto InventoryManager actions. Each
 * frame, a short Attack_Str press on the inventory tab closes the inventory, and a half-second
 * hold opens the pause menu. Tapping Attack_Spec destroys the selected item, and holding it
 * destroys all items, with B_Long and Y_Long filling to show hold progress. Other buttons equip or
 * use, drop, assign usable slots or sell, depending on which InventoryManager buttons are visible.
 * ChangeTab shows one screen and its tab button, or only the inventory while selling.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryTabs : MonoBehaviour {

  public enum Tabs
  {
    INVENTORY, STATS, QUESTS, BESTIARY
  }
  public Tabs currentTab;

  public Animator[] buttons;
  public GameObject[] inventoryScreens;
  public GameObject notReadyScreen;

  InventoryManager IM;
  SFXController SFX;

  [Header("Gamepad")]
  public GameObject QuestDescription;
  public Image B_Long;
  public Image Y_Long;
  GameManager GM;
  float b_time;
  float y_time;
  bool b_press;
  bool y_press;
  bool ar_right;
  bool ar_left;
  bool ar_up;
  
  void Awake () {
    IM = GetComponent<InventoryManager>();
    GM = FindObjectOfType<GameManager>();
    SFX = FindObjectOfType<SFXController>();
  }

  void Update()
  {
    // On another tab Attack_Str returns to the inventory tab; on the inventory tab it starts timing
    // a press.
    if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, true))
    {
      if (currentTab != Tabs.INVENTORY) ChangeTab((int)Tabs.INVENTORY);
      else b_press = true;
    }
    else if (KeyBinding.GetButtonUp((int)AllButtons.Attack_Str, true))
    {
      // Handled before the hold logic below, which then sees b_press already cleared on this
      // frame; a release under 0.2 s of a press begun on the inventory tab closes the inventory.
      if (b_press && b_time < 0.2f&& currentTab == Tabs.INVENTORY) GM.ShowInventory(false);
      b_press = false;
      B_Long.fillAmount = 0;
      b_time = 0;
    }

    // Attack_Spec is timed the same way as Attack_Str, but drives the destroy actions.
    if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Spec, true))
    {
      y_press = true;
    }
    else if (KeyBinding.GetButtonUp((int)AllButtons.Attack_Spec, true))
    {
      // A release under 0.15 s destroys the selected item, and the hold branch below then sees
      // y_press already cleared on this frame.
      if (y_time < 0.15f && currentTab == Tabs.INVENTORY && IM.butDestroy.gameObject.activeInHierarchy)
      {
        IM.destroyAll = false;
        IM.DestroyWarningConfirm();
      }
      y_press = false;
      Y_Long.fillAmount = 0;
      y_time = 0;
    }

    if (currentTab == Tabs.INVENTORY)
    {
      if (b_press)
      {
        if (KeyBinding.GetButton((int)AllButtons.Attack_Str, true))
        {
          // Unscaled time keeps the hold timer advancing even when Time.timeScale is 0.
          b_time += Time.unscaledDeltaTime;
          // Below 0.5 s the fill is b_time * 2; for example, holding for 0.25 s gives half fill.
          if (b_time >= 0.5f) GM.ShowPauseMenu(true);
          else B_Long.fillAmount = b_time * 2;
        }
        else
        {
          // This branch ends the press when GetButton reports false without a release event, for
          // example after the last input type stops being a gamepad. A short press still closes
          // the inventory.
          if (b_time < 0.2f) GM.ShowInventory(false);
          b_press = false;
          B_Long.fillAmount = 0;
          b_time = 0;
        }
      }
      else if (y_press)
      {
        if (KeyBinding.GetButton((int)AllButtons.Attack_Spec, true))
        {
          y_time += Time.unscaledDeltaTime;
          // A hold of 0.5 s destroys everything, but only while the destroy-all button is visible;
          // otherwise the fill keeps growing.
          if (y_time >= 0.5f && IM.butDestroyAll.gameObject.activeInHierarchy)
          {
            IM.destroyAll = true;
            IM.DestroyWarningConfirm();
          }
          else Y_Long.fillAmount = y_time * 2;
        }
        else
        {
          if (y_time < 0.2f && IM.butDestroy.gameObject.activeInHierarchy)
          {
            IM.destroyAll = false;
            IM.DestroyWarningConfirm();
          }
          y_press = false;
          Y_Long.fillAmount = 0;
          y_time = 0;
        }
      }
      else if (KeyBinding.GetButtonUp((int)AllButtons.Attack_Spd, true))
      {
        // Reached only while no Attack_Str or Attack_Spec press is being timed. Equip takes
        // precedence over use when both buttons are visible.
        if (IM.butEquip.gameObject.activeInHierarchy) IM.EquipThisItemButton();
        else if (IM.butUse.gameObject.activeInHierarchy) IM.UseItem();
      }
      else if (KeyBinding.GetButtonUp((int)AllButtons.NextRightMenu, true) && IM.butDrop.gameObject.activeInHierarchy)
      {
        IM.DropItemButton();
      }
      else if (IM.usSlots[0].gameObject.activeInHierarchy)
      {
        if (KeyBinding.GetButtonUp((int)AllButtons.UseItem, true))
        {
          // Assigns the selected item to the current usable slot, saves that slot index, and
          // redraws the item details so the change shows.
          IM.SetUsableSlotButton(IM.curUsableIndex);
          FileBasedPrefs.SetInt("curUsableIndex", IM.curUsableIndex);
          IM.DisplayItemDetails(GM.playerChar.inventory[IM.selectedIndex]);
          ar_up = true;
        }
        else if (KeyBinding.GetButtonUp((int)AllButtons.NextSlot, true))
        {
          IM.curUsableIndex++;
          // Wraps to slot 0 past the end or at the first inactive slot; for example, with slots 0
          // to 2 active, index 2 moves to 3, which is inactive, so it becomes 0.
          if (IM.curUsableIndex > IM.usSlots.Length - 1 || !IM.usSlots[IM.curUsableIndex].gameObject.activeInHierarchy) 
            IM.curUsableIndex = 0;
          IM.DisplayItemDetails(GM.playerChar.inventory[IM.selectedIndex]);
          ar_right = true;
        }
        else if (KeyBinding.GetButtonUp((int)AllButtons.PrevSlot, true))
        {
          IM.curUsableIndex--;
          // Going below 0, or landing on an inactive slot, wraps to the last index of
          // playerChar.usables.
          if (IM.curUsableIndex < 0 || !IM.usSlots[IM.curUsableIndex].gameObject.activeInHierarchy)
            IM.curUsableIndex = GM.playerChar.usables.Length - 1;
          IM.DisplayItemDetails(GM.playerChar.inventory[IM.selectedIndex]);
          ar_left = true;
        }
      }
      else if (IM.butSell.gameObject.activeInHierarchy)
      {
        if (KeyBinding.GetButtonUp((int)AllButtons.UseItem, true))
        {
          // When the usable slots are hidden and selling is available, UseItem sells the selected
          // item instead.
          IM.SellThisButton();
          ar_up = true;
        }
      }


    }
    else if (currentTab == Tabs.QUESTS)
    {
      if (KeyBinding.GetButtonUp((int)AllButtons.Attack_Spd, true))
      {
        // A quest is followed only while its follow button is visible.
        if (FindObjectOfType<QuestManagerUI>().FollowButton.activeInHierarchy)
          FindObjectOfType<QuestManagerUI>().ButtonFollowThisQuest();
      }
    }

  }

  /// <summary>
  /// The index must follow the Tabs order and fall within both buttons and inventoryScreens, which
  /// are indexed in parallel.
  /// </summary>
  public void ChangeTab(int index)
  {
    currentTab = (Tabs) index;

    for (int i = 0; i < buttons.Length; i++)
    {
      // While selling, only tab 0 and its screen are shown, whatever index was requested;
      // currentTab still takes the requested value.
      if (IM.sell)
      {
        buttons[i].SetBool("active", (i == 0));
        buttons[i].gameObject.SetActive(i == 0);
        inventoryScreens[i].SetActive(i == 0);
      }
      else
      {
        buttons[i].SetBool("active", (i == index));
        inventoryScreens[i].SetActive(i == index);
        buttons[i].gameObject.SetActive(true);
      }
    }

    // The close sound plays on every tab change, including the first one.
    if (SFX) SFX.PlaySFX(IM.InvCloseSound, SFX.transform.position);
    // Returning to the inventory tab resets invSizeRect's local position to the origin.
    if (index == (int)Tabs.INVENTORY) IM.invSizeRect.localPosition = Vector2.zero;
  }


}
