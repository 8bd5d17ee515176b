/*
 * Classification kinds for an application, with NONE as default value zero.
 */
namespace Teleport.Models
{
    [Serializable]
    public enum StatusType
    {
        NONE,
        WINE,
        NATIVE,
        FLATPAK,
        PROTON,
        YABRIDGE
    }
}
