// Stand-in for the Prime31 plugin: GoogleCloudMessaging, the Android push (GCM) plugin's calls. Written for this project from how the game's scripts call it.
//
// Off Android there is no push service: these calls do nothing, and no event of
// GoogleCloudMessagingManager is ever raised by them.

namespace Prime31
{
    public static class GoogleCloudMessaging
    {
        /// <summary>Would ask GCM for a registration id for this sender. Does nothing here; no event follows.</summary>
        public static void register(string gcmSenderId)
        {
        }

        /// <summary>Would deliver pending push notifications through notificationReceivedEvent. Does nothing here.</summary>
        public static void checkForNotifications()
        {
        }
    }
}
