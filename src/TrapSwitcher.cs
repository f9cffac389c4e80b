/*
 * On enable, turns off both trap objects and turns on the one the current game mode uses,
 * remembering its Trap component; trigger events are then passed on to that trap. Adventure and
 * TimeForLife share the adventure trap and Hardcore uses the hardcore one. Realixing leaves both
 * off, and any other mode changes nothing.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;


namespace RalbeTec.SMC
{
    /// <summary>
    /// Gameobject that enables/disables traps based on the current gamemode.
    /// </summary>
	public class TrapSwitcher : TriggerableObject
	{
		[SerializeField] GameObject m_AdventureTrap;

		[SerializeField] GameObject m_HardcoreTrap;

		Trap curTrap;
        private void OnEnable()
        {
            switch (Singleton<GameManager>.Instance.CurGameMode)
            {
                case GameMode.Adventure:
                    ResetTraps();
                    m_AdventureTrap.SetActive(true);
                    curTrap = m_AdventureTrap.GetComponent<Trap>();
                    break;
                case GameMode.Hardcore:
                    ResetTraps();
                    m_HardcoreTrap.SetActive(true);
                    curTrap = m_HardcoreTrap.GetComponent<Trap>();
                    break;
                case GameMode.TimeForLife:
                    ResetTraps();
                    m_AdventureTrap.SetActive(true);
                    curTrap = m_AdventureTrap.GetComponent<Trap>();
                    break;
                case GameMode.Realixing:
                    ResetTraps();
                    break;
                default:

                    break;
            }
        }
        public override void OnTriggerActivated(GameObject trigger)
		{
			base.OnTriggerActivated(trigger);
			// Null until a mode that picks a trap has been seen, or when the chosen object has no
			// Trap component; then events stop here.
			if (curTrap != null)
				curTrap.OnTriggerActivated(trigger);
		}

		public override void OnTriggerDeactivated(GameObject trigger)
		{
			base.OnTriggerDeactivated(trigger);

			if (curTrap != null)
				curTrap.OnTriggerDeactivated(trigger);
		}

		void ResetTraps()
		{
			m_AdventureTrap.SetActive(false);
			m_HardcoreTrap.SetActive(false);
		}
	}
}
