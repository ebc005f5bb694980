/*
 * Inspector-serialised data for sprite frame animations: each chunk holds a name, delay, loop
 * flag, a settable playing flag and its frames, and a titled list groups chunks.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Utilities.Animation
{
    [System.Serializable]
    public class SpriteChunk
    {
        [SerializeField]
        string animationName = null;
        public string AnimationName { get { return animationName; } }

        [SerializeField]
        bool isPlaying = false;
        public bool IsPlaying
        {
            get
            {
                return isPlaying;
            }
            set
            {
                isPlaying = value;
            }
        }

        [SerializeField]
        float delayTime = 0f;
        public float DelayTime { get { return delayTime; } }

        [SerializeField]
        bool loop = false;
        public bool Loop { get { return loop; } }

        [SerializeField]
        List<Sprite> animationList = null;

        public Sprite GetAnimationFrame(int frame)
        {
            // Returns null once the index reaches the frame count, so a caller stepping frames
            // sees the end; a negative index throws.
            if (frame >= animationList.Count)
            {
                return null;
            }

            return animationList[frame];
        }
    }

    [System.Serializable]
    public class SpriteChunkList
    {
        [SerializeField]
        string title = null;
        public string Title { get { return title; } }

        [SerializeField]
        List<SpriteChunk> spriteChunkDataList = null;
        /// <summary>
        /// Returns the serialised list itself, so changes through it alter this object's chunks.
        /// </summary>
        public List<SpriteChunk> SpriteChunkDataList { get { return spriteChunkDataList; } }
    }
}
