/*
 * Runs the dialogue window. StartDialogue picks the nearest NPC within two units of the player,
 * opens the panel through the animator and camera, and shows that NPC's current node.
 * NextDialogueNode fills in the name and text, destroys the old answer buttons and makes one for
 * each answer whose condition matches the saved preferences. Update lets the player pick an answer
 * with the number keys or, on a gamepad, move a highlight and confirm. FixedUpdate closes the
 * window once the player moves away, and pressing an answer calls NextDialogueNode again, so a
 * null or answerless node ends the dialogue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SmartLocalization;
using InControl;

public class DialogueSystem : MonoBehaviour
{
    /// <summary>
    /// True while the panel is open; it gates input in Update and the distance check in
    /// FixedUpdate.
    /// </summary>
    public bool show;
    Animator anim;
    CameraController CC;

    [Header("UI")]
    public Text NPC_Name;
    public Text NPC_Text;

    public Transform AnswersContainer;
    public GameObject AnswerButtonPrefab;
    public AudioClip clickSound;

    [Header("Data")]
    public NPC target;
    public Transform player;

    /// <summary>
    /// When set, Awake deletes each key in ConditionsToReset, so those conditions read as 0 again.
    /// </summary>
    public bool ResetAllConditions;
    public string[] ConditionsToReset;

    /// <summary>
    /// Index into currentButtons of the highlighted answer in gamepad mode; it is clamped only when
    /// a move is made.
    /// </summary>
    int selectedGamepadIndex;
    bool updAnswersList;

    [HideInInspector]
    public DialogueNode currentNode;
    /// <summary>
    /// Buttons for the answers shown now, in display order; both the number keys and the gamepad
    /// index count in this order.
    /// </summary>
    List<DialogueButton> currentButtons = new List<DialogueButton>();

    void Awake()
    {
        anim = GetComponent<Animator>();
        if(ResetAllConditions)
        {
            foreach(string s in ConditionsToReset)
            {
                FileBasedPrefs.DeleteKey(s);
            }
        }
        
        // Camera.main may not exist yet; StartDialogue repeats the lookup if CC is still null.
        if(Camera.main)
        {
            CC = Camera.main.GetComponent<CameraController>();
        }
    }

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void Update()
    {
        if (show && currentButtons != null && currentButtons.Count > 0)
        {
            //Если пк, то клавиши 1,2,3...
            if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
            {
                for (int i = 0; i < currentButtons.Count; i++)
                {
                    // KeyCode.Alpha1 through Alpha9 are consecutive, so button 0 answers to key 1,
                    // button 1 to key 2, and so on.
                    if (Input.GetKeyDown(KeyCode.Alpha1 + i))
                    {
                        currentButtons[i].OnPressAnswer();
                    }
                }
            }
            //иначе работа через геймпад
            else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
            {
                Debug.Log("Gamepad Index: "+selectedGamepadIndex);
                if (KeyBinding.Instance.playerActions.Confirm.WasPressed)
                {
                    // The index was reset to 0 when the buttons were built, so Confirm picks the
                    // first shown answer until a move is made.
                    currentButtons[selectedGamepadIndex].OnPressAnswer();
                }
                else
                {
                    if (KeyBinding.Instance.playerActions.UseItem.WasPressed || KeyBinding.Instance.playerActions.PrevSlot.WasPressed)
                    {
                        selectedGamepadIndex--;
                        updAnswersList = true;
                    }
                    else if (KeyBinding.Instance.playerActions.NextRightMenu.WasPressed || KeyBinding.Instance.playerActions.NextSlot.WasPressed)
                    {
                        selectedGamepadIndex++;
                        updAnswersList = true;
                    }
                    if (updAnswersList)
                    {
                        // There is no wraparound: with three buttons, moving next from index 2
                        // gives 3, which is clamped back to 2.
                        if (selectedGamepadIndex < 0)
                        {
                            selectedGamepadIndex = 0;
                        }
                        else if(selectedGamepadIndex > currentButtons.Count-1)
                        {
                            selectedGamepadIndex = currentButtons.Count - 1;
                        }
                        for (int i = 0; i < currentButtons.Count; i++)
                        {
                            if (i == selectedGamepadIndex)
                            {
                                currentButtons[i].GetComponent<Image>().color = Color.white;
                            }
                            else
                            {
                                currentButtons[i].GetComponent<Image>().color = Color.grey;
                            }
                        }
                        updAnswersList = false;
                    }
                }
            }
        }
    }

    public void FixedUpdate()
    {
        if (show && target)
        {
            // A squared distance above 4 means more than 2 units, the same radius StartDialogue
            // searches.
            if ((player.position - target.transform.position).sqrMagnitude > 4)
            {
                CloseDialog();
            }
        }
    }

    public void StartDialogue()
    {
        // The target is not cleared first, so if no NPC is near, the earlier target stays and is
        // used below.
        Collider2D[] nearObjects = Physics2D.OverlapCircleAll(player.position, 2f);
        // The 99 is in squared units and sits far above nearby hits, so it acts as "no best yet".
        float minDist = 99;
        foreach(Collider2D C in nearObjects)
        {
            if(C.GetComponent<NPC>())
            {
                if((player.position - C.transform.position).sqrMagnitude < minDist)
                {
                    target = C.GetComponent<NPC>();
                    minDist = (player.position - C.transform.position).sqrMagnitude;
                }
            }
        }

        // Returns without opening the panel when there is no target or its Dialogue string is
        // null.
        if (target == null || target.Dialogue == null)
        {
            return;
        }

        // With no nodes the panel still opens, keeping the text and buttons from before.
        if (target.Nodes != null && target.Nodes.Length > 0)
        {
            NextDialogueNode(target.Nodes[target.dialogueIndex], target);
        }

        show = true;
        anim.SetBool("show", show);
        anim.SetTrigger("changeState");

        if (CC == null)
        {
            CC = Camera.main.GetComponent<CameraController>();
        }

        CC.dialogueOffset = show;
    }
    //вызывается кнопкой CLOSE и когда игрок отходит
    public void CloseDialog()
    {
        show = false;
        anim.SetBool("show", show);
        anim.SetTrigger("changeState");

        CC.dialogueOffset = show;
        // Clears the UI selection so no answer button stays focused after closing.
        EventSystem.current.SetSelectedGameObject(null);
    }
    /// <summary>
    /// Does nothing when the call names another NPC or the panel is already closed.
    /// </summary>
    public void CloseDialog(NPC target)
    {
        if(target == this.target)
        {
            if(show)
            {
                CloseDialog();
            }
        }
    }

    public void NextDialogueNode(DialogueNode node, NPC target = null)
    {
        // Answer buttons pass no NPC, so the current target supplies the displayed name.
        if(target == null)
        {
            target = this.target;
        }

        // A null node or one with an empty answer list closes the window instead of showing a
        // line.
        if (node == null || node.answersList.Count == 0)
        {
            CloseDialog();
            return;
        }

        currentNode = node;
        NPC_Name.text = LanguageManager.Instance.GetTextValue("NPC_"+target.creatureID);
        if (FileBasedPrefs.GetInt("lang", 0) == 1)
        {
            NPC_Text.text = node.dialogueRU;
        }
        else
        {
            NPC_Text.text = node.dialogueEN;
        }

        //прежние кнопи ответов удаляем, если они существуют
        if (AnswersContainer.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed during this
            // loop.
            for (int i = AnswersContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(AnswersContainer.GetChild(i).gameObject);
            }
        }

        currentButtons.Clear();
        //заполняем новые варианты ответов.
        for (int i = 0; i < node.answersList.Count; i++)
        {
            // Shown when the answer has no condition key, or when the saved integer under that key
            // (0 if absent) equals the condition value; a condition of quest=2 hides the answer
            // until quest is set to 2.
            if (node.answersList[i].condition.variable == string.Empty || (node.answersList[i].condition.variable != string.Empty && FileBasedPrefs.GetInt(node.answersList[i].condition.variable, 0) == node.answersList[i].condition.value))
            {
                DialogueButton button = Instantiate(AnswerButtonPrefab, AnswersContainer).GetComponent<DialogueButton>();
                button.clickSound = clickSound;
                // The number is the place among the shown buttons, as the number keys follow them.
                button.SetNode(node.answersList[i], currentButtons.Count + 1);
                currentButtons.Add(button);
                // Highlighting here follows GameManager's input type, while Update reads
                // SettingsManager's.
                if(GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
                {
                    // The first shown answer is lit and selected, even when earlier ones are hidden.
                    if (currentButtons.Count == 1)
                    {
                        selectedGamepadIndex = 0;
                        button.GetComponent<Image>().color = Color.white;
                    }
                    else
                    {
                        button.GetComponent<Image>().color = Color.grey;
                    }
                }
            }
        }
    }
}
