/*
 * Declares the enumerations for bullet kinds, causes of death, enemy behaviours, game modes and
 * states, languages, puzzle and room types, plus two internal idle/attack states.
 */
using UnityEngine;

namespace RalbeTec.SMC {
    public enum BulletType {
        Fire,
        Slow
    }

    internal enum CubeaterState { idle, attack }

    public enum DeathType {
        /// <summary>
        /// None comes first, so it is the default value (0) of any unassigned DeathType field or
        /// variable.
        /// </summary>
        None, Shot, Smashed, Explode, Fall, Eated, Sliced
    }

    public enum EnemiesBehaviour {
        Asleep,
        Patrol,
        Ambush,
        Attack,
        GoBackToLair
    }

    public enum GameMode {
        Adventure,
        Hardcore,
        TimeForLife,
        Realixing,
        Bonus
    }

    public enum GameState
    {
        InTransition, Gameplay, GameOver, Pause
    }

    public enum Languages {
        English, // 0
        Portuguese // 1
    }
    internal enum PentagonState { idle, attack }
    public enum PuzzleType {
        Question, Symbols, Figure
    }

    public enum RoomType
    {
        CubicMatrix, Checkpoint
    }
}
