/*
 * Manages the top-right panel tabs. The bar matching cur_state is active, and its button image
 * turns white while the other buttons turn grey. The tab is saved under RTB_state and restored in
 * Awake. It falls back to disabled when the minimap is locked (bld_map 0 or a boss arena) or
 * quests are locked (maxRaids 5 or less). ShowMapScreen toggles the fullscreen map and the
 * GameManager state between MAP and PLAYER_INPUT.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_RightTopBar : MonoBehaviour
{
	public GameObject MinimapPrefab;
	public Button[] buttons;
	public GameObject[] bars;

	public GameObject MapFullscreen;
	public GameObject FOW_go;

	private int canShowMapIndex;

	public enum States { disabled, minimap, quests, pets };

	public States cur_state;
	MinimapController minimap;
	GameManager GM;

	PlayerInputManager PIM;

	void Awake()
	{
		minimap = Instantiate(MinimapPrefab).GetComponent<MinimapController>();
		GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();

		cur_state = (States)FileBasedPrefs.GetInt("RTB_state", 0);

		canShowMapIndex = FileBasedPrefs.GetInt("bld_map", 0);
        if (GM.BossArena)
        {
			canShowMapIndex = 0;
        }
			
		if (canShowMapIndex == 0)
		{
			// buttons and bars are indexed by the States values, so their order must match the
			// enum.
			buttons[(int)States.minimap].interactable = false;
			FOW_go.SetActive(false);
			if (cur_state == States.minimap)
				cur_state = States.disabled;
		}

		if (FileBasedPrefs.GetInt("maxRaids", 0) <= 5)
        {
			buttons[(int)States.quests].interactable = false;
			if (cur_state == States.quests)
				cur_state = States.disabled;
		}		

		UpdateTabs();
		ShowMapScreen(false);
	}

    public void HasPets(bool has)
    {
        if (has)
        {
			buttons[(int)States.pets].interactable = true;
            // OldPetsTab 1 marks a pets tab closed only because pets ran out. It reopens when pets
            // return, but only if no tab is open by then.
            if (FileBasedPrefs.GetInt("OldPetsTab", 0) == 1 && cur_state == States.disabled)
            {
				cur_state = States.pets;
				UpdateTabs();
            }
            else
            {
				FileBasedPrefs.SetInt("OldPetsTab", 0);
            }
        }
        else 
        {
			if (cur_state == States.pets)
			{
				cur_state = States.disabled;
				UpdateTabs();
				FileBasedPrefs.SetInt("OldPetsTab", 1);
			}
		}
    }

	public void ChangeTab(int index)
	{
		if (GM.screenState == GameManager.ScreenStates.INPUT_SETTINGS)
			return;

		// Indices past the enum fall back to disabled.
		if (index >= System.Enum.GetValues(typeof(States)).Length) index = (int)States.disabled;

		// With the minimap locked, stepping onto it from disabled jumps to quests, and from any
		// other tab goes to disabled.
		if (index == (int)States.minimap && canShowMapIndex == 0)
		{
			if (cur_state == States.disabled)
				index = (int)States.quests;
			else index = (int)States.disabled;
		}
		// A shut quests tab is skipped the same way, to disabled.
		if (index == (int)States.quests && !buttons[(int)States.quests].interactable) index = (int)States.disabled;

		// Choosing the open tab again closes it. For example, index 1 while the minimap is open
		// leaves the panel disabled.
		if (cur_state == (States)index) cur_state = States.disabled;
		else cur_state = (States)index;

		FileBasedPrefs.SetInt("RTB_state", (int)cur_state);
		// A manual choice clears OldPetsTab, so a later HasPets(true) will not override it.
		FileBasedPrefs.SetInt("OldPetsTab", 0);

		UpdateTabs();
		ShowMapScreen(false);
	}

	void UpdateTabs()
	{
		for (int i = 0; i < bars.Length; i++)
		{
			bars[i].SetActive(i == (int)cur_state);
		}

		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i] != null)
				buttons[i].GetComponentInChildren<Image>().color = (i == (int)cur_state) ? Color.white : Color.grey;
		}
	}

	public void ShowMapScreen(bool show)
	{
		MapFullscreen.SetActive(show);
		GM.ChangeState(show ? GameManager.ScreenStates.MAP : GameManager.ScreenStates.PLAYER_INPUT);
	}

	public void MinimapZoom(bool zoomIn)
	{
		if (zoomIn)
			minimap.ButtonZoomIn();
		else
			minimap.ButtonZoomOut();
	}

	public void ClearMapFog()
	{
		FOW_go.SetActive(false);
	}

}
