/*
 * Holds a list of app names with their compatibility status, orders it and renders it as a
 * Spectre.Console table. Callers add pairs, then ToTable sorts the shared list in place and writes
 * one row per pair. Status.ToString turns each status into colour markup for its row. The sort
 * groups entries by type, ranks Proton and Wine entries by rating, and orders other same-type
 * entries by name.
 */
using Spectre.Console;
using Teleport.Filters;
using Teleport.Models.Ratings;
namespace Teleport.Models
{
   [System.Serializable]
   public sealed class CompatibilityMap
   {
      /// <summary>
      /// The single list behind every method; Sort reorders it in place and GetCompatibilityPairs
      /// hands it out directly, so outside changes show up here.
      /// </summary>
      private readonly List<CompatibilityPair> compatibilityPairs;
      public CompatibilityMap()
      {
         compatibilityPairs = [];
      }

      public void Add(CompatibilityPair pair)
      {
         compatibilityPairs.Add(pair);
      }

      public void Sort()
      {
         // The comparison has three tiers: two Proton entries compare by rating, two Wine entries
         // compare by rating, and anything else compares by GetOrder rank, falling back to an
         // ordinal name comparison when the ranks match. Equal ratings return 0 without looking at
         // names, and List.Sort is not stable, so the relative order of such entries is not fixed.
         compatibilityPairs.Sort(delegate (CompatibilityPair firstPair, CompatibilityPair secondPair)
         {
            if (firstPair.State.Type == StatusType.PROTON && secondPair.State.Type == StatusType.PROTON)
            {
               // A missing rating counts as Borked, so unrated Proton entries sort alongside
               // Borked ones.
               ProtonRating firstRating;
               if (!firstPair.State.ProtonRating.HasValue)
               {
                  firstRating = ProtonRating.Borked;
               }
               else
               {
                  firstRating = firstPair.State.ProtonRating.Value;
               }
               ProtonRating secondRating;
               if (!secondPair.State.ProtonRating.HasValue)
               {
                  secondRating = ProtonRating.Borked;
               }
               else
               {
                  secondRating = secondPair.State.ProtonRating.Value;
               }
               // The result follows the ProtonRating enum's underlying values.
               return firstRating.CompareTo(secondRating);
            }
            if (firstPair.State.Type == StatusType.WINE && secondPair.State.Type == StatusType.WINE)
            {
               // Unrated Wine entries are treated as Garbage, mirroring the Proton case.
               WineRating firstWineRating;
               if (!firstPair.State.WineRating.HasValue)
               {
                  firstWineRating = WineRating.Garbage;
               }
               else
               {
                  firstWineRating = firstPair.State.WineRating.Value;
               }
               WineRating secondWineRating;
               if (!secondPair.State.WineRating.HasValue)
               {
                  secondWineRating = WineRating.Garbage;
               }
               else
               {
                  secondWineRating = secondPair.State.WineRating.Value;
               }
               return firstWineRating.CompareTo(secondWineRating);
            }
            // Example: a NATIVE entry against a WINE entry gives 0 - 4 = -4, so the native one
            // sorts first; a Proton entry against a Wine entry also reaches this line, giving 2 -
            // 4 = -2.
            int orderDifference = GetOrder(firstPair.State.Type) - GetOrder(secondPair.State.Type);
            if (orderDifference == 0)
            {
               // Ordinal compares code points, so case matters: Zoom sorts before gimp because 'Z'
               // is 90 and 'g' is 103.
               return string.Compare(firstPair.Name, secondPair.Name, StringComparison.Ordinal);
            }
            return orderDifference;
         });
      }

      /// <summary>
      /// Ranks types for the mixed-type case; any type not listed gets 5 and sorts after Wine.
      /// </summary>
      private static int GetOrder(StatusType type)
      {
         return type switch
         {
            StatusType.NATIVE => 0,
            StatusType.FLATPAK => 1,
            StatusType.PROTON => 2,
            StatusType.YABRIDGE => 3,
            StatusType.WINE => 4,
            _ => 5,
         };
      }



      public Table ToTable()
      {
         // Sorting here changes the stored order, so later calls to GetCompatibilityPairs see the
         // sorted list.
         Sort();
         var table = new Table()
         {
            ShowRowSeparators = true
         };

         table.AddColumn("App");
         table.AddColumn("Compatibility");

         foreach (var pair in compatibilityPairs)
         {
            // State.ToString returns Spectre markup, which the string overload of AddRow renders
            // as coloured text.
            table.AddRow(pair.Name, pair.State.ToString());
         }

         return table;
      }

      /// <summary>
      /// Returns the field itself, not a copy.
      /// </summary>
      public List<CompatibilityPair> GetCompatibilityPairs()
      {
         return compatibilityPairs;
      }

      public int Count()
      {
         return compatibilityPairs.Count;
      }
   }

   /// <summary>
   /// Both properties are required, so a pair can only be built with an object initializer that
   /// sets Name and State.
   /// </summary>
   [System.Serializable]
   public sealed class CompatibilityPair
   {
      public required string Name { get; set; }
      public required Status State { get; set; }
   }

   [System.Serializable]
   public sealed class Status(StatusType statusType)
   {
      public StatusType Type { get; set; } = statusType;
      /// <summary>
      /// Only the Proton paths of Sort and ToString read this; null sorts as Borked but prints as
      /// plain Proton.
      /// </summary>
      public ProtonRating? ProtonRating { get; set; } = null;
      /// <summary>
      /// The same holds for Wine: null sorts as Garbage and prints as plain Wine.
      /// </summary>
      public WineRating? WineRating { get; set; } = null;

      public override string ToString()
      {
         switch (Type)
         {
            // Flatpak apps get the same label as native ones.
            case StatusType.NATIVE:
            case StatusType.FLATPAK:
               return "[green]Native[/]";
            case StatusType.WINE:
               string wineText = "Wine";
               if (WineRating.HasValue)
               {
                  if (WineRating == Ratings.WineRating.Platinum)
                  {
                     wineText = "[cyan]" + wineText + " - Platinum";
                  }
                  else
                  {
                     if (WineRating == Ratings.WineRating.Gold)
                     {
                        wineText = "[darkgoldenrod]" + wineText + " - Gold";
                     }
                     else
                     {
                        if (WineRating == Ratings.WineRating.Silver)
                        {
                           wineText = "[silver]" + wineText + " - Silver";
                        }
                        else
                        {
                           if (WineRating == Ratings.WineRating.Bronze)
                           {
                              wineText = "[orange4_1]" + wineText + " - Bronze";
                           }
                           else
                           {
                              if (WineRating == Ratings.WineRating.Garbage)
                              {
                                 wineText = "[red]" + wineText + " - Garbage";
                              }
                              else
                              {
                                 // Reached only for a rating value outside the five named ones;
                                 // this label drops the word Wine entirely.
                                 wineText = "[red]No WineHQ entry found";
                              }
                           }
                        }
                     }
                  }
                  // Closes whichever colour tag the chain above opened.
                  wineText += "[/]";
               }
               return wineText;
            case StatusType.PROTON:
               {
                  string protonText = "Proton";
                  if (ProtonRating.HasValue)
                  {
                     if (ProtonRating == Ratings.ProtonRating.Platinum)
                     {
                        protonText = "[cyan]" + protonText + " - Platinum";
                     }
                     else
                     {
                        if (ProtonRating == Ratings.ProtonRating.Gold)
                        {
                           protonText = "[darkgoldenrod]" + protonText + " - Gold";
                        }
                        else
                        {
                           if (ProtonRating == Ratings.ProtonRating.Silver)
                           {
                              protonText = "[silver]" + protonText + " - Silver";
                           }
                           else
                           {
                              if (ProtonRating == Ratings.ProtonRating.Bronze)
                              {
                                 protonText = "[orange4_1]" + protonText + " - Bronze";
                              }
                              else
                              {
                                 if (ProtonRating == Ratings.ProtonRating.Borked)
                                 {
                                    protonText = "[red]" + protonText + " - Borked";
                                 }
                              }
                           }
                        }
                     }
                     protonText += "[/]";
                  }
                  return protonText;
               }
            case StatusType.YABRIDGE:
               return "[darkgoldenrod](May work via yabridge)[/]";
            default:
               // Any type without its own case shows the same message used for an unknown Wine
               // rating.
               return "[red]No WineHQ entry found[/]";
         }
      }
   }
}
