/*
 * Tracks whether a joystick is connected and adapts the UI to it. A repeating one-second check
 * locks and hides the cursor and keeps a button selected for gamepad navigation while one is
 * present. When the joystick is lost, it unlocks the cursor, may open the pause screen and clears
 * the selection. It also rate-limits gamepad rumble through the isVibrating flag, which Vibrate
 * sets and ResetVibration clears after a cooldown. Button selection goes through ReselectButton,
 * which SelectFirstButton and SelectCustomButton both start, and in the cubic matrix room
 * selection is allowed without a joystick.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;

namespace RalbeTec.SMC
{

    public class InputManager : Singleton<InputManager>
    {

        hGamepad gamepad;
        private float timeRate = 3f;
        private float timeToUpdate;

        public bool isConnected;

        [SerializeField]
        private float coolDownTime = 10f;

        private bool isVibrating;

        [SerializeField]
        private EventSystem curEvent;

        void Start()
        {
            gamepad = hinput.gamepad[0];
            timeToUpdate = Time.unscaledTime + timeRate;
            // The first check runs 0.5 s after Start and then repeats every second, so a
            // connection change can take up to a second to show; the method is found by name, so
            // renaming it stops the checks without an error.
            InvokeRepeating("CheckIfJoystickIsConnected", .5f, 1f);
        }

        void Update()
        {
            curEvent = EventSystem.current;
        }

        public void Vibrate(Vector2 power, float time)
        {
            // Calls made in any other game state, or while an earlier rumble's cooldown is still
            // running, are dropped rather than queued.
            if (Singleton<GameManager>.Instance.CurGameState.Equals(GameState.Gameplay) && !isVibrating)
            {
                isVibrating = true;
                StartCoroutine(VibrationHandler(power, time));
            }
        }

        public void ResetVibration()
        {
            if (isVibrating)
            {
                gamepad.StopVibration();
                isVibrating = false;
            }
        }

        private IEnumerator VibrationHandler(Vector2 power, float time)
        {
            gamepad.Vibrate(power.x, power.y, time);
            // The wait is coolDownTime in scaled time, whatever the rumble length. With time 0.5
            // and the default cooldown of 10, further Vibrate calls are ignored for 10 s.
            yield return new WaitForSeconds(coolDownTime);
            ResetVibration();
        }

        public void SelectFirstButton()
        {
            if (EventSystem.current != null)
            {
                if (EventSystem.current.currentSelectedGameObject == null)
                    StartCoroutine("ReselectButton");
            }
        }

        public void SelectCustomButton(GameObject customButton)
        {
            if (EventSystem.current != null)
            {
                bool canSelect = isConnected || Singleton<GameManager>.Instance.inCubicMatrixRoom;
                if (canSelect)
                {
                    EventSystem.current.firstSelectedGameObject = customButton;
                    StartCoroutine("ReselectButton");
                }
            }
        }

        public IEnumerator ReselectButton()
        {
            bool canSelect = isConnected || Singleton<GameManager>.Instance.inCubicMatrixRoom;
            if (canSelect)
            {
                // Clearing first and reselecting one frame later makes the EventSystem register a
                // fresh selection even when the target was already selected.
                EventSystem.current.SetSelectedGameObject(null);
                yield return new WaitForEndOfFrame();
                EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);
            }
        }

        public IEnumerator ClearSelection()
        {
            yield return new WaitForEndOfFrame();

            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null && !Singleton<GameManager>.Instance.inCubicMatrixRoom)
                EventSystem.current.SetSelectedGameObject(null);

        }

        /**
        * This function constantly checks if a joystick is connected
        **/
        private void CheckIfJoystickIsConnected()
        {
            string[] controllers = Input.GetJoystickNames();

            // Only the first joystick entry is checked, and an empty name there counts as no
            // joystick.
            if (controllers.Length > 0 && controllers[0] != "")
            {
                isConnected = true;
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                // This runs every second while a joystick is connected, but it only reselects when
                // nothing is selected.
                SelectFirstButton();
            }
            else
            {
                // This acts only on the change from connected to disconnected, so the pause screen
                // opens once per unplug during gameplay.
                if (isConnected)
                {
                    if (Singleton<GameManager>.Instance.CurGameState == GameState.Gameplay)
                        Singleton<UIManager>.Instance.ShowPauseUI();
                    isConnected = false;
                }
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                // The cursor stays hidden during gameplay outside the cubic matrix room unless the
                // story intro is still due to be shown.
                if (Singleton<GameManager>.Instance.CurGameState == GameState.Gameplay && !Singleton<GameManager>.Instance.inCubicMatrixRoom && !Singleton<GameManager>.Instance.GameData.ShowStoryIntro)
                    Cursor.visible = false;
                StartCoroutine("ClearSelection");
            }
        }
    }
}
