// Stand-in for Steamworks.NET's SteamManager: the component that starts the in-process Steam in
// Awake and runs its callbacks every frame.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    // True once a SteamManager has started Steam; SteamAPI.Reset clears it.
    public static bool Initialized
    {
        get { return SteamAPI.s_initialized; }
    }

    private void Awake()
    {
        SteamAPI.Init();
    }

    private void Update()
    {
        if (Initialized)
            SteamAPI.RunCallbacks();
    }
}
