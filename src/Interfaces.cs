using Assets.SimpleAndroidNotifications;
using UnityEngine;

public interface IGameManager
{
    void Pause();
    void KeepPlayerSafe();
    void Resume();
    bool IsPaused();
    void RestartLevel();
    void OnLevelFinish(LevelFinish status);
    void FBLoginSuccesfull(string token, string userId);
}

/// <summary>
/// Used where manager implementing this is initialized verbosely in the editor
/// as part of a game object / scene. This is not part of normal game loop, only
/// part of scene loading, and used probably to requires coroutining.
/// </summary>
public interface IStartupInitializer
{
    // Should start doing something
    void Init();

    // Should be used to check if Init has been done and all members are safe to use
    bool IsDone();
}

public enum RenderQueueHelper
{
    Background = 1000,
    Geometry = 2000,
    AlphaTest = 2450,
    Transparent = 3000,
    Overlay = 4000
}

public enum ObstacleType
{
    Normal,
    Spiked,
    Safe
}
