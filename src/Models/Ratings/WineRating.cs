/*
 * Wine compatibility tiers; None is what unrecognised rating strings map to.
 */
namespace Teleport.Models.Ratings
{
    [Serializable]
    public enum WineRating
    {
        Platinum,
        Gold,
        Silver,
        Bronze,
        Garbage,
        None
    }
}
