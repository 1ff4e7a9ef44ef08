/*
 * Internal contract for platform-specific pieces: building token clients and platform
 * configuration, fetching player stats through a native api client pointer, and placing popups by
 * Gravity.
 */
using GooglePlayGames.BasicApi;
using System;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames {
    internal interface IClientImpl {

        TokenClient CreateTokenClient(bool reset);

        PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

        void GetPlayerStats(IntPtr apiClientPtr,
            Action<CommonStatusCodes, PlayerStats> callback);

        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);

    }
}
