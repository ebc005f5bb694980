// Stand-in for SimpleSpritePacker.SPSpriteInfo (Simple Sprite Packer, an editor tool): the type of
// SPAction.spriteInfo; the game reads none of its members.
namespace SimpleSpritePacker
{
    [System.Serializable]
    public class SPSpriteInfo
    {
    }
}
