/*
 * Marks the player as inside the maze when a collider tagged "Player" enters its trigger, shows
 * the HUD outside Realixing mode and switches the game into gameplay.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class MazeController : Singleton<MazeController>
    {
        public bool InMaze;

        void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.tag == "Player")
            {
                InMaze = true;
                if(Singleton<GameManager>.Instance.CurGameMode != GameMode.Realixing)
                    Singleton<UIManager>.Instance.ShowHUD();

                Singleton<GameManager>.Instance.InGamePlay();
            }
        }
    }
}
