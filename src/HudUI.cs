/*
 * Switches the HUD between on-foot and car controls and shows or hides its touch controls. Awake
 * starts in on-foot mode, with the car UI off and the attack button on.
 */
using UnityEngine;
using UnityEngine.UI;

public class HudUI : MonoBehaviour {

    public ETCJoystick joystick;
    public ETCTouchPad touchpad;
    public ETCButton attackButton;
    public CanvasGroup damageCG, whiteCG;

    public Button actionButton;

    Animation anim;

    void Awake()
    {
        anim = GetComponent<Animation>();
        HideCarControls();
    }

    public void ShowCarControls()
    {
        UI.Instance.carUI.gameObject.SetActive(true);
        UI.Instance.carUI.ShowCarUI(true);

        attackButton.gameObject.SetActive(false);
    }

    public void HideCarControls()
    {
        UI.Instance.carUI.gameObject.SetActive(false);
        UI.Instance.carUI.ShowCarUI(false);

        attackButton.gameObject.SetActive(true);
    }

    public void Show(bool enable)
    {
        // Both the activated flag and the object state are set, so hidden controls also stop
        // responding.
        joystick.activated = enable;
        joystick.gameObject.SetActive(enable);
        touchpad.activated = enable;
        attackButton.activated = enable;

        gameObject.SetActive(enable);
    }
}
