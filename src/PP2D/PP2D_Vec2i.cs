/*
 * Integer 2D coordinate used as the key of PP2D_TileMap2D and as the neighbour offsets of
 * PP2D_BitMapper. Equality compares X and Y through both Equals and the == and != operators. The
 * arithmetic operators build new values component by component. Up is +Y and Down is -Y, so the
 * grid is y-up.
 */
namespace PP2D {
    using System;
    using Sirenix.OdinInspector;
    using UnityEngine;

    [Serializable]
    public struct PP2D_Vec2i : IEquatable<PP2D_Vec2i> {
        /// <summary>
        /// Odin attribute that lays X and Y out side by side in the inspector.
        /// </summary>
        [HorizontalGroup("a")]
        public int X, Y;
        public static PP2D_Vec2i Zero { get { return new PP2D_Vec2i(0, 0); } }
        public static PP2D_Vec2i One { get { return new PP2D_Vec2i(1, 1); } }
        public static PP2D_Vec2i UnitX { get { return new PP2D_Vec2i(1, 0); } }
        public static PP2D_Vec2i UnitY { get { return new PP2D_Vec2i(0, 1); } }
        public static PP2D_Vec2i Left { get { return new PP2D_Vec2i(-1, 0); } }
        public static PP2D_Vec2i Right { get { return new PP2D_Vec2i(1, 0); } }
        public static PP2D_Vec2i Up { get { return new PP2D_Vec2i(0, 1); } }
        public static PP2D_Vec2i Down { get { return new PP2D_Vec2i(0, -1); } }
        /// <summary>
        /// The diagonals combine one X step and one Y step; PP2D_BitMapper reaches the corner cells
        /// with these.
        /// </summary>
        public static PP2D_Vec2i UpLeft { get { return new PP2D_Vec2i(-1, 1); } }
        public static PP2D_Vec2i UpRight { get { return new PP2D_Vec2i(1, 1); } }
        public static PP2D_Vec2i DownLeft { get { return new PP2D_Vec2i(-1, -1); } }
        public static PP2D_Vec2i DownRight { get { return new PP2D_Vec2i(1, -1); } }

        public PP2D_Vec2i(int x, int y) {
            X = x;
            Y = y;
        }

        public PP2D_Vec2i(int w) : this(w, w) { }

        public PP2D_Vec2i(PP2D_Vec2i other) : this(other.X, other.Y) { }
        /// <summary>
        /// The int casts truncate toward zero, so (-1.7, 2.9) becomes (-1, 2), not the floor (-2,
        /// 2).
        /// </summary>
        public PP2D_Vec2i(Vector2 floatVec) : this((int)floatVec.x, (int)floatVec.y) { }

        public Vector2 ToVector2() {
            return new Vector2(X, Y);
        }

        public override string ToString() {
            return X + ", " + Y;
        }

        /// <summary>
        /// A boxed object of any other type is never equal.
        /// </summary>
        public override bool Equals(object obj) {
            if(obj is PP2D_Vec2i) {
                return Equals((PP2D_Vec2i)obj);
            }
            return false;
        }

        public bool Equals(PP2D_Vec2i other) {
            return (X == other.X && Y == other.Y);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public static PP2D_Vec2i operator -(PP2D_Vec2i left) {
            return new PP2D_Vec2i(-left.X, -left.Y);
        }

        public static bool operator !=(PP2D_Vec2i left, PP2D_Vec2i right) {
            return (left.X != right.X || left.Y != right.Y);
        }

        public static bool operator ==(PP2D_Vec2i left, PP2D_Vec2i right) {
            return (left.X == right.X && left.Y == right.Y);
        }

        public static PP2D_Vec2i operator -(PP2D_Vec2i left, PP2D_Vec2i right) {
            return new PP2D_Vec2i(left.X - right.X, left.Y - right.Y);
        }

        public static PP2D_Vec2i operator +(PP2D_Vec2i left, PP2D_Vec2i right) {
            return new PP2D_Vec2i(left.X + right.X, left.Y + right.Y);
        }

        /// <summary>
        /// Scales each component; the reversed overload lets 2 * v and v * 2 give the same result.
        /// </summary>
        public static PP2D_Vec2i operator *(PP2D_Vec2i lhs, int rhs) {
            return new PP2D_Vec2i(lhs.X * rhs, lhs.Y * rhs);
        }

        public static PP2D_Vec2i operator *(int lhs, PP2D_Vec2i rhs) {
            return rhs * lhs;
        }

        /// <summary>
        /// Integer division truncates toward zero, so (-3, 5) / 2 is (-1, 2); a zero divisor throws
        /// DivideByZeroException.
        /// </summary>
        public static PP2D_Vec2i operator /(PP2D_Vec2i lhs, int rhs) {
            return new PP2D_Vec2i(lhs.X / rhs, lhs.Y / rhs);
        }
    }
}
