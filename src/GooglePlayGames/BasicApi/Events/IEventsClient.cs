using GooglePlayGames.BasicApi;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Events {
    /// <summary>
    /// Fetches deliver their results through a callback together with a response status.
    /// </summary>
    public interface IEventsClient {
        // This method should be kept in sync with its iOS counterpart in:
        // http://api.unity3d.com/de/iphone/playgameservices/IEventsClient.html#a90637a3bd8bcd944e83f02024aea8330
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        // This method should be kept in sync with its iOS counterpart in:
        // http://api.unity3d.com/de/iphone/playgameservices/IEventsClient.html#a9db4f50a034d5008f4cb8da8668aed88
        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

        // This method should be kept in sync with its iOS counterpart in:
        // http://api.unity3d.com/de/iphone/playgameservices/IEventsClient.html#a308a5cec894b5de44c8624cb7fddbfd2
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
