/*
 * Names the phases the game can be in, from startup and menus through campaign or networked play
 * to quitting.
 */
namespace ZGDKWIN {
    
    public enum GameState {
        Initialization,
        Loading,
        SplashScreen,
        MainMenu,
        LevelSelection,
        PlayingCampaign,
        CreateGame,
        HostGame,
        PlayingTheGameAsServer,
        JoinAGame,
        JoinedLobby,
        PlayingTheGameAsClient,
        OptionMenu,
        CreditMenu,
        Quitting
    }
}
