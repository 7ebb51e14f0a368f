// Stand-in for the cross-platform game-services and sharing plug-in (not available here): UI calls log a line.
using UnityEngine;

public class UM_GameServiceManager
{
    public static UM_GameServiceManager Instance { get; } = new UM_GameServiceManager();

    public void ShowAchievementsUI()
    {
        Debug.Log("[GameServices] achievements UI");
    }

    public void ShowLeaderBoardsUI()
    {
        Debug.Log("[GameServices] leaderboards UI");
    }

    // Clears the achievements of both services.
    public void ResetAchievements()
    {
        Debug.Log("[GameServices] achievements reset");
        GooglePlayManager.Instance.ResetAchievements();
        GameCenterManager.ResetAchievements();
    }
}

public static class UM_ShareUtility
{
    public static void ShareMedia(string caption, string message, Texture2D texture)
    {
        Debug.Log("[Share] " + caption + " \"" + message + "\" "
            + (null != texture ? texture.width + "x" + texture.height + " image" : "no image"));
    }
}
