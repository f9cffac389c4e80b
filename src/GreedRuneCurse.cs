using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{
    /// <summary>
    /// Assigned to the Rune that the player needs to collect all floating cubics to ativate it
    /// </summary>
    public class GreedRuneCurse : MonoBehaviour
    {
        [SerializeField] private int m_CubicsToApplyCurse = 10;
        [SerializeField] private string m_ActivateWithTag;
        [SerializeField] private TriggerableObject m_ObjectToTrigger;

        [SerializeField] private List<GameObject> m_CursedCubics;
        // Start is called before the first frame update
        void Start()
        {
            // Every child of this object counts as a cube, which makes the rune itself the parent
            // of all the cubes.
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                m_CursedCubics.Add(gameObject.transform.GetChild(i).gameObject);
            }
        }

        private void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.tag == m_ActivateWithTag)
            {
                // Each entry restarts the one repeating check, two seconds later and every half
                // second after.
                CancelInvoke("CheckCubics");
                InvokeRepeating("CheckCubics", 2, 0.5f);
            }
        }

        private void OnTriggerExit2D(Collider2D coll)
        {
            if (coll.tag == m_ActivateWithTag)
            {
            }
        }


        private void CheckCubics()
        {
            int curCubicsDesactived = 0;
            foreach (GameObject obj in m_CursedCubics)
            {
                if (!obj.activeInHierarchy)
                {
                    curCubicsDesactived++;
                }
            }

            // Fires once, when enough of its cubes are collected while the rune is active; the
            // rune is then spent.
            if (gameObject.activeInHierarchy && curCubicsDesactived >= m_CubicsToApplyCurse)
            {
                m_ObjectToTrigger.OnTriggerActivated(gameObject);
                Destroy(this);
            }
        }
    }
}
