/*
 * Moves the player between the maze and a room scene when a Player-tagged collider enters. An
 * enter trigger sets the room flag, stores m_RespawnPoint as the last player position, and records
 * whether this is the true cubic matrix. It then starts the player's fall toward m_CubicMatrixRef
 * and loads a scene by m_RoomType. An exit trigger clears those flags, sets LeavingCubicMatrixRoom
 * and returns to the maze.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RalbeTec.SMC
{
    public class CubicMatrixRoomTrigger : MonoBehaviour
    {

        [SerializeField]
        private bool isEnterTrigger = true;

        [SerializeField]
        private RoomType m_RoomType;
        [SerializeField]
        private bool isTrueCubicMatrix;
        [SerializeField]
        private Transform m_RespawnPoint;
        [SerializeField]
        private Transform m_CubicMatrixRef;

        void Awake()
        {
        }

        void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.tag == "Player")
            {
                if (isEnterTrigger)
                {
                    Singleton<GameManager>.Instance.inCubicMatrixRoom = true;
                    Singleton<GameManager>.Instance.GameData.LastPlayerPosition = m_RespawnPoint.position;
                    Singleton<GameManager>.Instance.IsTrueCubicMatrix = isTrueCubicMatrix;
                    Singleton<Player>.Instance.Fall(m_CubicMatrixRef.position);
                    // Any RoomType other than CubicMatrix loads the checkpoint scene.
                    if (m_RoomType == RoomType.CubicMatrix)
                    {
                        Singleton<SceneLoadManager>.Instance.LoadCubicMatrixScene();
                    }
                    else
                    {
                        Singleton<SceneLoadManager>.Instance.LoadCheckpointScene();
                    }
                }
                else
                {
                    Singleton<GameManager>.Instance.inCubicMatrixRoom = false;
                    Singleton<GameManager>.Instance.LeavingCubicMatrixRoom = true;
                    Singleton<GameManager>.Instance.IsTrueCubicMatrix = false;
                    Singleton<SceneLoadManager>.Instance.GoBackToMaze();
                }
            }
        }
    }
}
