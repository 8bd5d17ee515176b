using Spectre.Console;
using Teleport.Filters;
using Teleport.Models.Ratings;
namespace Teleport.Models
{
   [System.Serializable]
   public sealed class CompatibilityMap
   {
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
         compatibilityPairs.Sort(delegate (CompatibilityPair firstPair, CompatibilityPair secondPair)
         {
            if (firstPair.State.Type == StatusType.PROTON && secondPair.State.Type == StatusType.PROTON)
            {
               ProtonRating firstRating;
               if (!firstPair.State.ProtonRating.HasValue)
               {
                  firstRating = ProtonRating.Borked;
               }
               else
               {
                  ProtonRating? protonRating = firstPair.State.ProtonRating;
                  firstRating = protonRating.GetValueOrDefault();
               }
               ProtonRating secondRating;
               if (!secondPair.State.ProtonRating.HasValue)
               {
                  secondRating = ProtonRating.Borked;
               }
               else
               {
                  ProtonRating? protonRating = secondPair.State.ProtonRating;
                  secondRating = protonRating.GetValueOrDefault();
               }
               return firstRating.CompareTo(secondRating);
            }
            if (firstPair.State.Type == StatusType.WINE && secondPair.State.Type == StatusType.WINE)
            {
               WineRating firstWineRating;
               if (!firstPair.State.WineRating.HasValue)
               {
                  firstWineRating = WineRating.Garbage;
               }
               else
               {
                  WineRating? wineRating = firstPair.State.WineRating;
                  firstWineRating = wineRating.GetValueOrDefault();
               }
               WineRating secondWineRating;
               if (!secondPair.State.WineRating.HasValue)
               {
                  secondWineRating = WineRating.Garbage;
               }
               else
               {
                  WineRating? wineRating = secondPair.State.WineRating;
                  secondWineRating = wineRating.GetValueOrDefault();
               }
               return firstWineRating.CompareTo(secondWineRating);
            }
            int orderDifference = GetOrder(firstPair.State.Type) - GetOrder(secondPair.State.Type);
            if (orderDifference == 0)
            {
               return string.Compare(firstPair.Name, secondPair.Name, StringComparison.Ordinal);
            }
            return orderDifference;
         });
      }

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
         Sort();
         var table = new Table()
         {
            ShowRowSeparators = true
         };

         table.AddColumn("App");
         table.AddColumn("Compatibility");

         foreach (var pair in compatibilityPairs)
         {
            table.AddRow(pair.Name, pair.State.ToString());
         }

         return table;
      }

      public List<CompatibilityPair> GetCompatibilityPairs()
      {
         return compatibilityPairs;
      }

      public int Count()
      {
         return compatibilityPairs.Count;
      }
   }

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
      public ProtonRating? ProtonRating { get; set; } = null;
      public WineRating? WineRating { get; set; } = null;

      public override string ToString()
      {
         switch (Type)
         {
            case StatusType.NATIVE:
            case StatusType.FLATPAK:
               return "[green]Native[/]";
            case StatusType.WINE:
               string wineText = "Wine";
               if (WineRating.HasValue)
               {
                  WineRating? wineRating = WineRating;
                  WineRating wineTarget = Ratings.WineRating.Platinum;
                  if ((wineRating.GetValueOrDefault() == wineTarget) & wineRating.HasValue)
                  {
                     wineText = "[cyan]" + wineText + " - Platinum";
                  }
                  else
                  {
                     wineRating = WineRating;
                     wineTarget = Ratings.WineRating.Gold;
                     if ((wineRating.GetValueOrDefault() == wineTarget) & wineRating.HasValue)
                     {
                        wineText = "[darkgoldenrod]" + wineText + " - Gold";
                     }
                     else
                     {
                        wineRating = WineRating;
                        wineTarget = Ratings.WineRating.Silver;
                        if ((wineRating.GetValueOrDefault() == wineTarget) & wineRating.HasValue)
                        {
                           wineText = "[silver]" + wineText + " - Silver";
                        }
                        else
                        {
                           wineRating = WineRating;
                           wineTarget = Ratings.WineRating.Bronze;
                           if ((wineRating.GetValueOrDefault() == wineTarget) & wineRating.HasValue)
                           {
                              wineText = "[orange4_1]" + wineText + " - Bronze";
                           }
                           else
                           {
                              wineRating = WineRating;
                              wineTarget = Ratings.WineRating.Garbage;
                              if ((wineRating.GetValueOrDefault() == wineTarget) & wineRating.HasValue)
                              {
                                 wineText = "[red]" + wineText + " - Garbage";
                              }
                              else
                              {
                                 wineText = "[red]No WineHQ entry found";
                              }
                           }
                        }
                     }
                  }
                  wineText += "[/]";
               }
               return wineText;
            case StatusType.PROTON:
               {
                  string protonText = "Proton";
                  if (ProtonRating.HasValue)
                  {
                     ProtonRating? protonRating = ProtonRating;
                     ProtonRating protonTarget = Models.Ratings.ProtonRating.Platinum;
                     if ((protonRating.GetValueOrDefault() == protonTarget) & protonRating.HasValue)
                     {
                        protonText = "[cyan]" + protonText + " - Platinum";
                     }
                     else
                     {
                        protonRating = ProtonRating;
                        protonTarget = Models.Ratings.ProtonRating.Gold;
                        if ((protonRating.GetValueOrDefault() == protonTarget) & protonRating.HasValue)
                        {
                           protonText = "[darkgoldenrod]" + protonText + " - Gold";
                        }
                        else
                        {
                           protonRating = ProtonRating;
                           protonTarget = Models.Ratings.ProtonRating.Silver;
                           if ((protonRating.GetValueOrDefault() == protonTarget) & protonRating.HasValue)
                           {
                              protonText = "[silver]" + protonText + " - Silver";
                           }
                           else
                           {
                              protonRating = ProtonRating;
                              protonTarget = Models.Ratings.ProtonRating.Bronze;
                              if ((protonRating.GetValueOrDefault() == protonTarget) & protonRating.HasValue)
                              {
                                 protonText = "[orange4_1]" + protonText + " - Bronze";
                              }
                              else
                              {
                                 protonRating = ProtonRating;
                                 protonTarget = Models.Ratings.ProtonRating.Borked;
                                 if ((protonRating.GetValueOrDefault() == protonTarget) & protonRating.HasValue)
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
               return "[red]No WineHQ entry found[/]";
         }
      }
   }
}
