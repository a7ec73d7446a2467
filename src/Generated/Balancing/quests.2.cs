using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
}
