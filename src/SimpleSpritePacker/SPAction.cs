/*
 * Serializable record of one sprite add or remove step, holding the asset and its sprite info.
 */
using UnityEngine;

namespace SimpleSpritePacker {
    //This is a helper class
    [System.Serializable]
    public class SPAction {
        public enum ActionType {
            Sprite_Add,
            Sprite_Remove
        }

        public ActionType actionType;
        public Object resource;
        public SPSpriteInfo spriteInfo;
    }
}
