using System;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Double-precision counterparts of the Mathf helpers.
    /// </summary>
    public static class Mathd
    {
        /// <summary>
        /// Same rule as Mathf.Approximately, in double precision: equal within a relative
        /// tolerance, or within a tiny absolute one near zero.
        /// </summary>
        public static bool Approximately(double a, double b)
        {
            return Math.Abs(b - a) < Math.Max(1E-15 * Math.Max(Math.Abs(a), Math.Abs(b)), double.Epsilon * 8);
        }
    }
}
