/*
 * Shared static values for the player's name, user id and the game's name.
 */
namespace ZGDKWIN
{
    public static class GameInfo
    {

        public static string _UserName = "";
        public static uint _UserUID = 0;
        public static string _GameName = "Hopper";
    }
}
