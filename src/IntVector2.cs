using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Integer grid position or size (tiles). Compared by value, so it can key a dictionary.
    /// </summary>
    [Serializable]
    public struct IntVector2 : IEquatable<IntVector2>
    {
        public static readonly IntVector2 zero = new IntVector2(0, 0);

        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public IntVector2(IntVector2 other) : this(other.x, other.y)
        {
        }

        /// <summary>
        /// The tile that contains the point: x and y rounded down.
        /// </summary>
        public IntVector2(float x, float y) : this(Mathf.FloorToInt(x), Mathf.FloorToInt(y))
        {
        }

        public IntVector2(Vector3 position) : this(position.x, position.y)
        {
        }

        public static IntVector2 operator +(IntVector2 a, IntVector2 b) => new IntVector2(a.x + b.x, a.y + b.y);
        public static IntVector2 operator -(IntVector2 a, IntVector2 b) => new IntVector2(a.x - b.x, a.y - b.y);
        public static bool operator ==(IntVector2 a, IntVector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(IntVector2 a, IntVector2 b) => !(a == b);

        public bool Equals(IntVector2 other) => this == other;
        public override bool Equals(object obj) => obj is IntVector2 other && this == other;
        public override int GetHashCode() => (x * 397) ^ y;
        public override string ToString() => "(" + x + ", " + y + ")";
    }
}
