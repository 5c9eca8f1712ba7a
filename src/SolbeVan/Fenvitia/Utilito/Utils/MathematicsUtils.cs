/*
 * Static numeric and 2D geometry helpers: clamping and wrapping numbers, testing a segment against
 * a circle or an axis-aligned rectangle, computing triangle area, rounding to decimal digits and
 * normalizing angles. Only the rectangle test uses the private side-of-line helper.
 */
using UnityEngine;


namespace SolbeVan.Fenvitia.Utilito.Utils
{
    public static class MathematicsUtils
    {
        /// <summary>
        /// min is checked first, so if min exceeds max every value below min returns min. Example:
        /// FitIntoRange(5, 0, 3) gives 3.
        /// </summary>
        public static int FitIntoRange(int value, int min, int max)
        {
            if (value < min) return min;
            if (value > max) return max;

            return value;
        }

        public static float FitIntoRange(float value, float min, float max)
        {
            if (value < min) return min;
            if (value > max) return max;

            return value;
        }

        /// <summary>
        /// C# % keeps the sign of the dividend, so adding range and applying % again maps negatives
        /// into 0 to range minus 1: -1 with range 5 gives -1, then 4, then 4. A range of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public static int FitIntoRangeLooped(int value, int range)
        {
            return ((value % range) + range) % range;
        }

        /// <summary>
        /// Substitutes P1 + t(P2 - P1) into the circle equation to get A t² + B t + C, where C =
        /// |P1 - center|² - r², and reports whether its minimum for t in [0, 1] is below zero.
        /// Because the comparisons are strict, a segment that only touches the circle does not
        /// count.
        /// </summary>
        public static bool SegmentInteresectsCircle(Vector2 segmentPoint1, Vector2 segmentPoint2, Vector2 circleCenter, float circleRadius)
{
            float segmentPoint1X = segmentPoint1.x;
            float segmentPoint1Y = segmentPoint1.y;
            float segmentPoint2X = segmentPoint2.x;
            float segmentPoint2Y = segmentPoint2.y;

            float circleCenterX = circleCenter.x;
            float circleCenterY = circleCenter.y;

            float coefficientA = (segmentPoint2X - segmentPoint1X) * (segmentPoint2X - segmentPoint1X) + (segmentPoint2Y - segmentPoint1Y) * (segmentPoint2Y - segmentPoint1Y);
            float coefficientB = 2f * ((segmentPoint2X - segmentPoint1X) * (segmentPoint1X - circleCenterX) + (segmentPoint2Y - segmentPoint1Y) * (segmentPoint1Y - circleCenterY));
            float coefficientC = circleCenterX * circleCenterX + circleCenterY * circleCenterY + segmentPoint1X * segmentPoint1X + segmentPoint1Y * segmentPoint1Y - 2f * (circleCenterX * segmentPoint1X + circleCenterY * segmentPoint1Y) - circleRadius * circleRadius;

            // The vertex lies at t = -B/2A, and the branches test the minimum at P1, at the vertex
            // or at P2. Example: P1 (0,0), P2 (4,0), center (2,1) and r 2 give A 16, B -16, C 1;
            // 16 < 32 and 64 - 256 < 0, so the result is true.
            if (-coefficientB < 0) return coefficientC < 0;
            if (-coefficientB < 2f * coefficientA) return (4f * coefficientA * coefficientC - coefficientB * coefficientB < 0);
            return (coefficientA + coefficientB + coefficientC < 0);
        }

        public static bool SegmentInterstectsRectangle(Vector2 segmentPoint1, Vector2 segmentPoint2, Vector2 rectangleCenter, float rectangleWidth, float rectangleHeight)
        {
            float epsilon = 0.01f;

            Vector2 a = rectangleCenter + new Vector2(-0.5f * rectangleWidth, +0.5f * rectangleHeight);
            Vector2 b = rectangleCenter + new Vector2(+0.5f * rectangleWidth, +0.5f * rectangleHeight);
            Vector2 c = rectangleCenter + new Vector2(+0.5f * rectangleWidth, -0.5f * rectangleHeight);
            Vector2 d = rectangleCenter + new Vector2(-0.5f * rectangleWidth, -0.5f * rectangleHeight);

            var rectangleXMin = d.x;
            var rectangleXMax = b.x;
            var rectangleYMin = d.y;
            var rectangleYMax = b.y;

            var segmentXMin = Mathf.Min(segmentPoint1.x, segmentPoint2.x);
            var segmentXMax = Mathf.Max(segmentPoint1.x, segmentPoint2.x);
            var segmentYMin = Mathf.Min(segmentPoint1.y, segmentPoint2.y);
            var segmentYMax = Mathf.Max(segmentPoint1.y, segmentPoint2.y);


            // If the ends differ by less than 0.01 on both axes, the segment is tested as the
            // point P1, and points on the edges count as inside.
            if (Mathf.Abs(segmentPoint1.x - segmentPoint2.x) < epsilon && Mathf.Abs(segmentPoint1.y - segmentPoint2.y) < epsilon)
            {
                if (segmentPoint1.x < d.x || segmentPoint1.x > b.x || segmentPoint1.y < d.y || segmentPoint1.y > b.y)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            // If all four corners lie strictly on one side of the infinite line through the
            // segment, the line misses the rectangle. A corner exactly on the line gives 0 and
            // fails both of these tests.
            if (GetSideOfPointRelativeToSegment(a, segmentPoint1, segmentPoint2) > 0 &&
                GetSideOfPointRelativeToSegment(b, segmentPoint1, segmentPoint2) > 0 &&
                GetSideOfPointRelativeToSegment(c, segmentPoint1, segmentPoint2) > 0 &&
                GetSideOfPointRelativeToSegment(d, segmentPoint1, segmentPoint2) > 0)
            {
                return false;
            }

            if (GetSideOfPointRelativeToSegment(a, segmentPoint1, segmentPoint2) < 0 &&
                GetSideOfPointRelativeToSegment(b, segmentPoint1, segmentPoint2) < 0 &&
                GetSideOfPointRelativeToSegment(c, segmentPoint1, segmentPoint2) < 0 &&
                GetSideOfPointRelativeToSegment(d, segmentPoint1, segmentPoint2) < 0)
            {
                return false;
            }

            // The line crosses the rectangle, so the segment meets it only where their x and y
            // extents overlap; touching extents count as overlap.
            if (segmentXMax < rectangleXMin ||
                rectangleXMax < segmentXMin)
            {
                return false;
            }

            if (segmentYMax < rectangleYMin ||
                rectangleYMax < segmentYMin)
            {
                return false;
            }

            return true;
        }

        private static int GetSideOfPointRelativeToSegment(Vector2 point, Vector2 segmentPoint1, Vector2 segmentPoint2)
        {
            // This is the negated cross product of (P2 - P1) and (point - P1). For segment (0,0)
            // to (1,0), the point (0,1) gives -1, and 0 means the point is on the line.
            float side = (segmentPoint2.y - segmentPoint1.y) * point.x + (segmentPoint1.x - segmentPoint2.x) * point.y + (segmentPoint2.x * segmentPoint1.y - segmentPoint1.x * segmentPoint2.y);

            if (side > 0)
            {
                return 1;
            }
            else if (side < 0)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Uses Heron's formula on the first three entries. Example: sides 3, 4 and 5 give a
        /// semi-perimeter of 6 and sqrt(6·3·2·1) = 6.
        /// </summary>
        public static float CalculateTriangleArea(Vector3[] triangleVertices)
        {
            //calculate the length of each side of triangle
            float sideA = Vector3.Distance(triangleVertices[0], triangleVertices[1]);
            float sideB = Vector3.Distance(triangleVertices[0], triangleVertices[2]);
            float sideC = Vector3.Distance(triangleVertices[1], triangleVertices[2]);

            //calculate the semi-perimeter
            float semiPerimeter = (sideA + sideB + sideC) / 2;

            //calculate the area
            return Mathf.Sqrt(semiPerimeter * (semiPerimeter - sideA) * (semiPerimeter - sideB) * (semiPerimeter - sideC));
        }

        /// <summary>
        /// Scales by 10^digits, rounds to an int and scales back. RoundToInt sends halves to the
        /// even integer, so 0.125 to 2 digits gives 12.5, then 12, then 0.12.
        /// </summary>
        public static float RoundToDigits(float value, int numberOfDigits)
        {
            return Mathf.RoundToInt(value * Mathf.Pow(10f, numberOfDigits))/Mathf.Pow(10f, numberOfDigits);
        }
        /// <summary>
        /// Example: 1.231 to 2 digits gives 123.1, then 124, then 1.24.
        /// </summary>
        public static float CeilToDigits(float value, int numberOfDigits)
        {
            return Mathf.CeilToInt(value * Mathf.Pow(10f, numberOfDigits)) / Mathf.Pow(10f, numberOfDigits);
        }
        /// <summary>
        /// Floors toward negative infinity, so -1.231 to 2 digits gives -124, then -1.24.
        /// </summary>
        public static float FloorToDigits(float value, int numberOfDigits)
        {
            return Mathf.FloorToInt(value * Mathf.Pow(10f, numberOfDigits)) / Mathf.Pow(10f, numberOfDigits);
        }

        /// <summary>
        /// Adds 360 until the value is non-negative, then takes % 360, so -400 gives 320 and 720
        /// gives 0.
        /// </summary>
        public static float FitInto360Degrees(float degrees)
        {
            for (; degrees < 0; degrees+= 360) { }

            return degrees % 360f;

        }

    }
}
