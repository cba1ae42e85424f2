namespace GamePrefs
{
    //A game mode: its sets of games, each game with the players it is played by
    [System.Serializable]
    public class Mode
    {
        public GameSet[] games;
    }

    [System.Serializable]
    public class GameSet
    {
        public Game[] games;
    }

    [System.Serializable]
    public class Game
    {
        public PlayersGuide playersGuide;
    }

    [System.Serializable]
    public class PlayersGuide
    {
        public PlayerPrefs[] players;
    }

    [System.Serializable]
    public class PlayerPrefs
    {
        public enum PlayerControlType
        {
            HUMAN,
            AI
        }

        public PlayerControlType controlType;
    }
}
