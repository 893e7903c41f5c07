// Stand-in for the Prime31 plugin: GoogleCloudMessagingManager, the events of the Android push (GCM) plugin. Written for this project from how the game's scripts call it.
//
// Off Android there is no push service, so nothing raises these events; subscribing and
// unsubscribing work as for any event.

using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleCloudMessagingManager
    {
#pragma warning disable 0067 // never raised: there is no push service off Android
        /// <summary>Raised with the registration id when registering with GCM succeeds.</summary>
        public static event Action<string> registrationSucceededEvent;

        /// <summary>Raised with an error message when registering with GCM fails.</summary>
        public static event Action<string> registrationFailedEvent;

        /// <summary>Raised with the payload of each push notification received.</summary>
        public static event Action<Dictionary<string, object>> notificationReceivedEvent;
#pragma warning restore 0067
    }
}
