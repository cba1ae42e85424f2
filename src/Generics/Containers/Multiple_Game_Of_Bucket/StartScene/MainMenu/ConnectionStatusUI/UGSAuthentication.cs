/*
 * Keeps one shared sign-in status that other code reads while an anonymous Unity Gaming Services
 * sign-in runs: Connecting, then Connected, or Failed with the error logged on a
 * RequestFailedException.
 */
using Unity.Services.Authentication;
using Unity.Services.Core;
using UnityEngine;

public enum UGSConnectionStatus
{
    Disconnected,
    Connecting,
    Connected,
    Failed
}

public static class UGSAuthentication
{
    public static UGSConnectionStatus connectionStatus = UGSConnectionStatus.Disconnected;

    //Signs the player in anonymously to Unity Gaming Services
    public static async void AuthenticatePlayer()
    {
        // The method is async void, so callers get no task back and learn the outcome only by
        // reading this status.
        connectionStatus = UGSConnectionStatus.Connecting;
        try
        {
            await AuthenticationService.Instance.SignInAnonymouslyAsync();
            connectionStatus = UGSConnectionStatus.Connected;
        }
        catch (RequestFailedException e)
        {
            Debug.LogError(e.Message);
            connectionStatus = UGSConnectionStatus.Failed;
        }
    }
}
