using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace RalbeTec.SMC
{
    /// <summary>
    /// Keeps one instance of a prefab and moves it between active child spawn points, hiding it for
    /// RespawnTime each move.
    /// </summary>
    public class SpawnManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_Prefab;

        [SerializeField]
        private float RespawnTime = 30f;

        [SerializeField]
        private GameObject m_SpawnPointsContainer;

        [SerializeField]
        private List<Transform> m_SpawnPointsList;

        private Transform nextLocation;
        private int curSpawnPointID;

        public SpawnableObj ObjectInstantiated;


        void Awake()
        {
            // Only spawn points active at Awake are used; ones enabled later are never added.
            foreach (Transform item in m_SpawnPointsContainer.transform)
            {
                if (item.gameObject.activeInHierarchy)
                {
                    m_SpawnPointsList.Add(item);
                }
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            //getting the first location to spawn
            curSpawnPointID = Random.Range(0, m_SpawnPointsList.Count);
            if (ObjectInstantiated == null)
            {
                ObjectInstantiated = Instantiate(m_Prefab, m_SpawnPointsList[curSpawnPointID].position, Quaternion.identity, m_SpawnPointsList[curSpawnPointID]).GetComponent<SpawnableObj>();
                ObjectInstantiated.Spawner = this;
            }

        }

        public Transform GetNextLocation()
        {
            //Setting the next spiral location,we only use spiral patter when we spawn first time
            int n = 0;
            //To full fill our pattern of planets spawning depends on the level game
            if (curSpawnPointID + 1 > m_SpawnPointsList.Count - 1 || curSpawnPointID % 2 != 0)
                n = curSpawnPointID - 1;
            else
                n = curSpawnPointID + 1;

            nextLocation = m_SpawnPointsList[n];
            curSpawnPointID = n;
            return nextLocation;
        }

        public Transform GetNextRandomLocation()
        {
            int n = Random.Range(0, m_SpawnPointsList.Count);
            // Re-rolls until a different point comes up, unless only one point exists.
            while (curSpawnPointID == n && m_SpawnPointsList.Count > 1)
            {
                n = Random.Range(0, m_SpawnPointsList.Count);
            }
            nextLocation = m_SpawnPointsList[n];
            curSpawnPointID = n;
            return nextLocation;
        }

        public void SpawnNext()
        {
            // Stops a pending respawn so two moves cannot overlap and show the object early.
            StopAllCoroutines();
            //call the spawn corroutine, it waits the respawn time before showing the object at the next location
            StartCoroutine("AnimSpawnNext");
        }

        IEnumerator AnimSpawnNext()
        {
            ObjectInstantiated.gameObject.SetActive(false);
            // Waiting a frame after hiding lets the deactivation settle before the object is
            // reparented.
            yield return new WaitForEndOfFrame();
            GetNextRandomLocation();
            ObjectInstantiated.transform.SetParent(nextLocation);
            ObjectInstantiated.transform.position = nextLocation.position;
            yield return new WaitForSeconds(RespawnTime);
            ObjectInstantiated.gameObject.SetActive(true);
        }
    }
}
