/// <summary>
/// Carries a lobby code and password as two public strings.
/// </summary>
public class ClientLobbyInfo
{
    public string lobbyCode;
    public string password;
}
