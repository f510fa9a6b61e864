// Stand-in for UnityEngine.Object: the base of every engine object. A destroyed object compares
// equal to null (==, != and bool), as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int _nextInstanceId = 1;

        /// <summary>
        /// IDs here are positive and count up from 1 in creation order, one shared counter for all
        /// objects; Unity's instance IDs follow no such order, and objects made at runtime there
        /// often have negative ones.
        /// </summary>
        private readonly int _instanceId = _nextInstanceId++;
        private string _name = "";

        /// <summary>
        /// Set once the engine has destroyed the object; from then on it compares equal to null.
        /// </summary>
        internal bool destroyed;

        public HideFlags hideFlags { get; set; }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            EngineLoop.Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.DestroyNow(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        /// <summary>
        /// Only objects on active GameObjects are found, in the order they were created.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object found in EngineLoop.FindActive(type))
            {
                return found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in EngineLoop.FindActive(typeof(T)))
            {
                found.Add((T)o);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineLoop.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)EngineLoop.Instantiate(original, parent);
        }
    }
}
