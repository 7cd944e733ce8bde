/*
 * Static vector helpers: an eased interpolation, a line intersection, point-near-segment and
 * point-within-segment tests, and a distance estimate without a square root.
 * CheckIfSegmentPassesThisPoint combines the others: it drops a perpendicular from the point to
 * the segment's line, then checks that the foot lies between the endpoints and close enough.
 */
using UnityEngine;

public static class ExtensionMethods
{
    //----------------------------
    public static Vector3 SinCurve(this Vector3 ref_v, Vector3 startPos, Vector3 targetPos, float progress)
    {
        // Progress is clamped to [0,1], and the sine maps 0, 0.5 and 1 to factors 0, 0.5 and 1,
        // easing in and out. For example, start (0,0,0), target (10,0,0) and progress 0.25 give
        // about (1.46,0,0).
        float filled_ratio = Mathf.Clamp(progress, 0f, 1f);
        return 0.5f * (Mathf.Sin((filled_ratio - 0.5f) * Mathf.PI) + 1f) * (targetPos - startPos) + startPos;
    }
    //----------------------------
    public static Vector2 FindCrossPointBtwTwoSegments(this Vector2 ref_v, Vector2 pt_A1, Vector2 pt_A2, Vector2 pt_B1, Vector2 pt_B2)
    {
        // Solves the a*x + b*y = c forms of the infinite lines through A1-A2 and B1-B2 by Cramer's
        // rule. The result may lie outside both segments, and parallel lines give denom 0 and
        // non-finite components.
        Vector2 delta_B = pt_B2 - pt_B1;
        Vector2 delta_A = pt_A2 - pt_A1;
        float a1 = -delta_B.y;
        float b1 = delta_B.x;
        float a2 = -delta_A.y;
        float b2 = delta_A.x;
        float c1 = delta_B.x * pt_B1.y - pt_B1.x * delta_B.y;
        float c2 = delta_A.x * pt_A1.y - pt_A1.x * delta_A.y;
        float denom = a1 * b2 - b1 * a2;
        float x = (c1 * b2 - c2 * b1) / denom;
        float y = (a1 * c2 - a2 * c1) / denom;
        return new Vector2(x, y);
    }
    //---------------------------
    public static bool CheckIfSegmentPassesThisPoint(this Vector2 pt_check, Vector2 pt_B1, Vector2 pt_B2, float sqr_tolerance)
    {
        Vector2 direction = (pt_B2 - pt_B1);
        // A segment with squared length under 0.01 (length under 0.1) is treated as passing no
        // point.
        if (direction.sqrMagnitude < 0.01f) { return false; }
        Vector2 direction_vert = new Vector2(-direction.y, direction.x);
        // For example, with B1 (0,0), B2 (10,0) and point (5,0.2), the perpendicular meets the
        // line at (5,0). The squared distance is 0.04, so any sqr_tolerance above 0.04 returns
        // true.
        Vector2 crosspoint = Vector2.zero.FindCrossPointBtwTwoSegments(pt_check, pt_check + direction_vert, pt_B1, pt_B2);
        if (CheckIfPointIsInsideSegment(crosspoint, pt_B1, pt_B2))
        {
            Vector2 diff = crosspoint - pt_check;
            if (diff.sqrMagnitude < sqr_tolerance)
            {
                return true;
            }
        }
        return false;
    }
    //--------------------------
    public static bool CheckIfPointIsInsideSegment(this Vector2 pt_check, Vector2 pt_B1, Vector2 pt_B2)
    {
        Vector2 direction = (pt_B2 - pt_B1);
        Vector2 to_check = pt_check - pt_B1;
        float ratio = 1f;
        // Only one coordinate is compared, y when the segment is nearly vertical, so the point
        // must already lie on the line, as the foot computed above does. For example, B1 (0,0), B2
        // (4,2) and point (2,1) give ratio 0.5 and return true.
        if (Mathf.Abs(direction.x) < 0.001f)
        {
            ratio = to_check.y / direction.y;
        }
        else
        {
            ratio = to_check.x / direction.x;
        }
        if ((ratio >= 0) && (ratio <= 1))
        {
            return true;
        }
        else { return false; }
    }
    //------------------------
    public static float ApproxDistance(this Vector3 ref_v, Vector3 point_a, Vector3 point_b)
    {
        float edge_length_1 = Mathf.Abs(point_a.x - point_b.x);
        float edge_length_2 = Mathf.Abs(point_a.y - point_b.y);
        float edge_length_3 = Mathf.Abs(point_a.z - point_b.z);
        float max_edge = Mathf.Max(edge_length_1, edge_length_2, edge_length_3);
        // The result is the larger of the biggest axis difference and 0.57735 times the sum of the
        // differences. For differences (3,4,0) that is max(4, 4.04) = 4.04, against an exact
        // length of 5.
        float max_if_side = 0.57735f * (edge_length_1 + edge_length_2 + edge_length_3);
        return Mathf.Max(max_edge, max_if_side);
    }
    //-----------------------------
    public static float ApproxMagnitude(this Vector3 ref_v)
    {
        return Vector3.zero.ApproxDistance(ref_v, Vector3.zero);
    }
    //-----------------------------
}
