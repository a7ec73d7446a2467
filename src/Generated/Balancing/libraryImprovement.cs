namespace PELSALIA.AoK.Generated.Balancing
{
}
