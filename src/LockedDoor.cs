/*
 * Gates a door behind a numbered key kept in GameManager's GameData. Entering the trigger shows
 * the lock, and holding the key starts a timed sequence that unlocks, opens, spends the key and
 * then hides the door.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{
    public class LockedDoor : MonoBehaviour
    {
        [SerializeField]
        private Animator m_LockAnim;

        [SerializeField]
        private Animator m_DoorAnim;

        [SerializeField]
        private int number;

        private void OnTriggerEnter2D(Collider2D coll)
        {
            // The lock is revealed on every player entry, keyed or not, so the player sees what
            // blocks the way.
            if (coll.tag == "Player")
            {
                m_LockAnim.SetBool("Hide", false);
                if (Singleton<GameManager>.Instance.GameData.HasDoorKey(number))
                {
                    DoorOpen();
                }
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.tag == "Player")
            {
                // A player with the key keeps the lock visible on leaving, since the opening
                // sequence may still be running.
                if(!Singleton<GameManager>.Instance.GameData.HasDoorKey(number))
                {
                    m_LockAnim.SetBool("Hide", true);
                }            
            }
        }

        IEnumerator OpenDoor()
        {
            m_LockAnim.SetBool("Locked", false);
            // The two-second waits let each animation play before the next step, so the key is
            // spent only once the door has started opening.
            yield return new WaitForSeconds(2f);
            m_DoorAnim.SetBool("Closed", false);
            DestroyKey();
            yield return new WaitForSeconds(2f);
            m_DoorAnim.gameObject.SetActive(false);
        }

        public void DoorOpen()
        {
            // One opening at a time: entering again before it ends starts it over, so only one
            // key is spent.
            StopCoroutine("OpenDoor");
            StartCoroutine("OpenDoor");        
        }

        private void DestroyKey()
        {
            // Removes only the first entry equal to number, so a duplicate key stays for another
            // door; with no match it does nothing.
            int index = Singleton<GameManager>.Instance.GameData.HasDoorKeys.FindIndex(x => x.Equals(number));
            if (index >= 0)
            {
                Singleton<GameManager>.Instance.GameData.HasDoorKeys.RemoveAt(index);
            }
        }
    }
}
