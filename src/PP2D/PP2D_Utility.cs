namespace PP2D {
    using UnityEngine;
    public static class PP2D_Utility {
        public static void MinMax(Vector2 a, Vector2 b, out Vector2 min, out Vector2 max) {
            min.x = Mathf.Min(a.x, b.x);
            max.x = Mathf.Max(a.x, b.x);
            min.y = Mathf.Min(a.y, b.y);
            max.y = Mathf.Max(a.y, b.y);
        }

        /// <summary>
        /// Shifts back half a pixel, rounds, then adds the half pixel again, so the result is the
        /// centre of a pixel. At 16 pixels per unit, x = 0.5 becomes 0.46875, 7.5 rounds to 8, back
        /// to 0.5, plus 0.03125 gives 0.53125.
        /// </summary>
        public static Vector2 SnapToNeatestPixel(Vector2 pos, float pixelsPerUnit, bool offsetting = true) {
            float pixelSize = 1 / pixelsPerUnit;
            Vector2 offsetToCenter = new Vector2(pixelSize, pixelSize);
            if(!offsetting) {
                offsetToCenter = Vector2.zero;
            }

            return RoundToNearestVector2f(pos - (offsetToCenter * 0.5f), pixelsPerUnit) + (offsetToCenter * 0.5f);
        }

        public static Vector2 RoundToNearestVector2f(Vector2 input, float division) {
            return RoundToNearestVector2f(input, new Vector2(division, division));
        }

        /// <summary>
        /// Midpoints round away from zero, so 2.5 becomes 3 and -2.5 becomes -3. E.g. 0.53 at 16
        /// gives 8.48, then 8, then 0.5.
        /// </summary>
        public static Vector2 RoundToNearestVector2f(Vector2 input, Vector2 division) {
            return new Vector2((float)System.Math.Round((input.x * division.x), System.MidpointRounding.AwayFromZero) / division.x, (float)System.Math.Round((input.y * division.y), System.MidpointRounding.AwayFromZero) / division.y);
        }
    }
}
