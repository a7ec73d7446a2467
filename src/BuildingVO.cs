/*
 * Holds one building's balancing and display data as a scroller cell value object. IsSameDataSet
 * treats two instances as the same entry when their Id matches. Equals decides whether every
 * listed field still matches. Copy overwrites this instance's fields from another instance.
 */
using Core;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
  public class BuildingVO : AEnhancedScrollerCellVO<BuildingVO>, IBuildingVO
  {
    public int Id { get; set; }

    public int Level { get; set; }

    public string Name { get; set; }

    public string LocaKey { get; set; }

    public costType[] StandardCosts { get; set; }

    public costType[] PremiumCosts { get; set; }

    public int RequiredPlayerLevel { get; set; }

    public int ConstructionTime { get; set; }

    public int Xp { get; set; }

    public int Workers { get; set; }

    public int Happiness { get; set; }

    public int StorageCapacity { get; set; }

    public bool IsSelected { get; set; }
    
    public int MaxAmount { get; set; }

    public int MinAmount { get; set; }
    
    public string BackgroundColorName { get; set; }
    
    public bool IsBackgroundColorDefined { get; set; }
    
    public string BadgeName { get; set; }
    
    public bool IsPremium { get; set; }

    /// <summary>
    /// Name alone serves as the short debug label.
    /// </summary>
    public override string MiniDebugInfo => Name;

    /// <summary>
    /// Identity by Id only: a building at level 1 and the same Id at level 2 count as the same data
    /// set, while null never matches.
    /// </summary>
    public override bool IsSameDataSet(BuildingVO otherVO)
    {
      if (otherVO == null)
      {
        return false;
      }

      return Id == otherVO.Id;
    }

    public override bool Equals(BuildingVO otherVO)
    {
      if (otherVO == null)
      {
        return false;
      }

      // && binds tighter than ||, so this reads as same reference OR all fields equal; the cost
      // arrays are compared by reference, so two distinct arrays with identical entries make the
      // result false.
      return otherVO == this
             || Id == otherVO.Id
             && Level == otherVO.Level
             && Name == otherVO.Name
             && LocaKey == otherVO.LocaKey
             && StandardCosts == otherVO.StandardCosts
             && PremiumCosts == otherVO.PremiumCosts
             && RequiredPlayerLevel == otherVO.RequiredPlayerLevel
             && ConstructionTime == otherVO.ConstructionTime
             && Xp == otherVO.Xp
             && Workers == otherVO.Workers
             && Happiness == otherVO.Happiness
             && StorageCapacity == otherVO.StorageCapacity
             && IsSelected == otherVO.IsSelected
             && MinAmount == otherVO.MinAmount
             && MaxAmount == otherVO.MaxAmount
             && BackgroundColorName == otherVO.BackgroundColorName
             && IsBackgroundColorDefined == otherVO.IsBackgroundColorDefined
             && BadgeName == otherVO.BadgeName
             && IsPremium == otherVO.IsPremium;
    }

    /// <summary>
    /// Copies every field Equals compares but leaves WasUpdated untouched; the cost arrays are
    /// shared rather than cloned, and a null argument throws NullReferenceException.
    /// </summary>
    public override void Copy(BuildingVO otherVO)
    {
      Id = otherVO.Id;
      Level = otherVO.Level;
      Name = otherVO.Name;
      LocaKey = otherVO.LocaKey;
      StandardCosts = otherVO.StandardCosts;
      PremiumCosts = otherVO.PremiumCosts;
      RequiredPlayerLevel = otherVO.RequiredPlayerLevel;
      ConstructionTime = otherVO.ConstructionTime;
      Xp = otherVO.Xp;
      Workers = otherVO.Workers;
      Happiness = otherVO.Happiness;
      StorageCapacity = otherVO.StorageCapacity;
      IsSelected = otherVO.IsSelected;
      MaxAmount = otherVO.MaxAmount;
      MinAmount = otherVO.MinAmount;
      BackgroundColorName = otherVO.BackgroundColorName;
      IsBackgroundColorDefined = otherVO.IsBackgroundColorDefined;
      BadgeName = otherVO.BadgeName;
      IsPremium = otherVO.IsPremium;
    }
  }
}
