/*
 * Five Proton compatibility tiers, declared from Platinum first to Borked last.
 */
namespace Teleport.Models.Ratings
{
    [Serializable]
    public enum ProtonRating
    {
        Platinum,
        Gold,
        Silver,
        Bronze,
        Borked,
    }
}
