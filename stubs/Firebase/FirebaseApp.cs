// Stand-in for the Firebase core (Firebase, Firebase.Extensions): there is no Firebase here, so
// the dependency check reports Available at once and the app is a plain object; what would be
// sent is logged.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available = 0,
        UnavailableOther = 7
    }

    public sealed class FirebaseApp
    {
        private static FirebaseApp _defaultInstance;

        private FirebaseApp()
        {
        }

        public static FirebaseApp DefaultInstance
        {
            get
            {
                if (_defaultInstance == null)
                {
                    _defaultInstance = new FirebaseApp();
                    Debug.Log("Firebase: app created");
                }
                return _defaultInstance;
            }
        }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            Debug.Log("Firebase: dependencies " + DependencyStatus.Available);
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        /// <summary>
        /// The stand-in's tasks are done when they are handed out, so the continuation runs at
        /// once on the calling (main) thread.
        /// </summary>
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            continuation(task);
            return Task.CompletedTask;
        }
    }
}
