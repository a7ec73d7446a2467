namespace PELSALIA.AoK.Generated.Balancing
{
    /// <summary>
    /// Outskirts table ids of the outside buildings whose unlock level gates a feature. Library is
    /// the Academy and Nursery the Nursery of OutskirtsType; Silo (the water tower), Doghouse and
    /// Barn use the ids OutskirtsType leaves free.
    /// </summary>
    public enum OutsideBuildingTypeId
    {
        Library = 1,
        Nursery = 4,
        Silo = 9,
        Doghouse = 10,
        Barn = 11,
    }
}
