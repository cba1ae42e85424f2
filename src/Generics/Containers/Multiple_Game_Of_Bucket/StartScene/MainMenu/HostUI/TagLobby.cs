namespace TagLobby
{
    //In the order of the host screen's game mode choices
    public enum GameMode
    {
        FreeForAll,
        Duel
    }

    public class HostLobbyInfo
    {
        public string lobbyName;
        public int maxPlayers;
        public bool isPrivate;
        public string password;
        public GameMode gameMode;
    }
}
