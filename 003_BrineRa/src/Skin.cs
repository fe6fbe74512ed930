/*
 * Lists the colour skins; Blue is explicitly 0 and Dark follows as 1.
 */
namespace BrineRa
{
    public enum Skin
    {
        Blue = 0,
        Dark
    }

}
