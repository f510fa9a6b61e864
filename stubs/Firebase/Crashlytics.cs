// Stand-in for Firebase Crashlytics: nothing is reported; each call logs what would be sent.
using System;
using UnityEngine;

namespace Firebase.Crashlytics
{
    public static class Crashlytics
    {
        public static void Log(string message)
        {
            Debug.Log("Crashlytics: log " + message);
        }

        public static void LogException(Exception exception)
        {
            // Only the exception's type name and message are printed; Crashlytics also records the
            // stack trace.
            Debug.Log("Crashlytics: exception " + exception.GetType().Name + ": " + exception.Message);
        }

        public static void SetCustomKey(string key, string value)
        {
            Debug.Log("Crashlytics: key " + key + " = " + value);
        }

        public static void SetUserId(string identifier)
        {
            Debug.Log("Crashlytics: user id " + identifier);
        }
    }
}
