// Stand-in for Spine's skeleton data: Skeleton, SkeletonData, Skin, Attachment, Animation and
// ExposedList. No skeleton file is read, so skeleton data is blank: no animations (until some are
// added), no slots or attachments, size 0, and the "default" skin that every Spine skeleton has.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        public void Add(T item)
        {
            _items.Add(item);
        }

        public T Find(Predicate<T> match)
        {
            return _items.Find(match);
        }

        public T[] ToArray()
        {
            return _items.ToArray();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }

        /// <summary>
        /// In seconds.
        /// </summary>
        public float Duration { get; set; }
    }

    public class Skin
    {
        internal readonly string name;

        internal Skin(string name)
        {
            this.name = name;
        }
    }

    public abstract class Attachment
    {
    }

    public class SkeletonData
    {
        private readonly ExposedList<Skin> _skins = new ExposedList<Skin>();

        public SkeletonData()
        {
            _skins.Add(new Skin("default"));
        }

        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();

        public float Width { get; set; }

        public float Height { get; set; }

        public Skin FindSkin(string skinName)
        {
            return _skins.Find(skin => skin.name == skinName);
        }
    }

    /// <summary>
    /// A skeleton built from its data, with the skin in use. The data has no slots, so no
    /// attachment is found and setting one fails as Spine fails for an unknown slot.
    /// </summary>
    public class Skeleton
    {
        private Skin _skin;

        internal Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; private set; }

        public void SetSkin(string skinName)
        {
            Skin skin = Data.FindSkin(skinName);
            if (skin == null)
            {
                throw new ArgumentException("Skin not found: " + skinName, "skinName");
            }
            _skin = skin;
        }

        public Attachment GetAttachment(string slotName, string attachmentName)
        {
            return null;
        }

        public void SetAttachment(string slotName, string attachmentName)
        {
            throw new Exception("Slot not found: " + slotName);
        }

        /// <summary>
        /// Bones and slots back to the setup pose: a skeleton without them has nothing to reset.
        /// </summary>
        public void SetToSetupPose()
        {
        }
    }
}
