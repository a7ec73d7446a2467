/*
 * Contract for any type that exposes a read-only integer Id.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    public interface IBalancingID
    {
        int Id { get; }
    }
}
