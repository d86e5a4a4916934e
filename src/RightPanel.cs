/*
 * Holds the run state in panelPress, which PlayerController reads. In stick mode with stickRun it
 * mirrors the joystick's run, and with no GameManager or in any other non-arrow mode it mirrors
 * the Run binding. In arrow mode, or stick mode without stickRun, only pointer events on this
 * panel change it. disableOnNoMana forces it off until run is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RightPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler{

    public bool panelPress;
    UltimateJoystick UJ;
    public bool disableOnNoMana;
    public static RightPanel Instance;

    void Awake() {
        // The last RightPanel to wake is the one reachable through Instance.
        Instance = this;        
    }

    void Start(){
        UJ = UltimateJoystick.GetUltimateJoystick("Movement");
    }

    void Update(){
        if (GameManager.Instance && GameManager.Instance.inputType == GameManager.InputTypes.STICK && UJ && UJ.stickRun) {
            if (disableOnNoMana && !UJ.run){
                disableOnNoMana = false;
            }
            panelPress = UJ.run;
        }
        else if (!GameManager.Instance || (GameManager.Instance.inputType != GameManager.InputTypes.STICK && GameManager.Instance.inputType != GameManager.InputTypes.ARROWS)) {
            if (disableOnNoMana && KeyBinding.GetButtonUp(KeyBinding.Buttons.Run))
            {
                disableOnNoMana = false;
            }
            panelPress = KeyBinding.GetButton(KeyBinding.Buttons.Run);
        }

        if (disableOnNoMana){
            panelPress = false;
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (GameManager.Instance && ((GameManager.Instance.inputType == GameManager.InputTypes.STICK && !UJ.stickRun) ||  GameManager.Instance.inputType == GameManager.InputTypes.ARROWS)) {
            panelPress = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (GameManager.Instance && ((GameManager.Instance.inputType == GameManager.InputTypes.STICK && !UJ.stickRun) || GameManager.Instance.inputType == GameManager.InputTypes.ARROWS)) {
            // Releasing the panel also lifts the forced-off state.
            disableOnNoMana = false;
            panelPress = false;
        }
    }
}
