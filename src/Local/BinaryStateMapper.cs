/*
 * Turns a status string, such as the one CacheService writes from Status.ToString(), back into a
 * Status by searching the lowercased text for keywords. The checks run in a fixed order (native,
 * then proton, then yabridge, then Wine ratings), so the first keyword found decides the type.
 */
using Teleport.Models;
using Teleport.Models.Ratings;

namespace Teleport.Local
{
   public static class BinaryStateMapper
   {
      public static Status MapStringToState(string statString)
      {
         string lower = statString.Trim().ToLower();
         Status ret = new(StatusType.NONE);

         if (lower.Contains("native"))
         {
            ret.Type = StatusType.NATIVE;
            return ret;
         }

         if (lower.Contains("proton"))
         {
            ret.Type = StatusType.PROTON;

            // Proton text without a known medal maps to Borked, e.g. "PROTON" alone gives
            // PROTON/Borked.
            if (lower.Contains("bronze"))
               ret.ProtonRating = ProtonRating.Bronze;
            else if (lower.Contains("silver"))
               ret.ProtonRating = ProtonRating.Silver;
            else if (lower.Contains("gold"))
               ret.ProtonRating = ProtonRating.Gold;
            else if (lower.Contains("platinum"))
               ret.ProtonRating = ProtonRating.Platinum;
            else
               ret.ProtonRating = ProtonRating.Borked;

            return ret;
         }

         if (lower.Contains("yabridge"))
         {
            ret.Type = StatusType.YABRIDGE;
            return ret;
         }

         // Anything else is treated as Wine; "wine gold" gives WINE/Gold, while text with no
         // rating keyword falls back to NONE/None.
         ret.Type = StatusType.WINE;

         if (lower.Contains("bronze"))
            ret.WineRating = WineRating.Bronze;
         else if (lower.Contains("silver"))
            ret.WineRating = WineRating.Silver;
         else if (lower.Contains("gold"))
            ret.WineRating = WineRating.Gold;
         else if (lower.Contains("platinum"))
            ret.WineRating = WineRating.Platinum;
         else if (lower.Contains("garbage"))
            ret.WineRating = WineRating.Garbage;
         else
         {
            ret.Type = StatusType.NONE;
            ret.WineRating = WineRating.None;
         }

         return ret;
      }

   }
}
