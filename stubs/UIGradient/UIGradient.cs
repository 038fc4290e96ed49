// Stands in for the UIGradient asset: a UI graphic's two-colour gradient (kept for the renderer;
// nothing is drawn here) and the helpers UITextGradient uses to place a vertex on the gradient.
using UnityEngine;

public class UIGradient : MonoBehaviour
{
    public Color m_color1 = Color.white;
    public Color m_color2 = Color.white;
    public float m_middlePoint = 0.5f;
}

public static class UIGradientUtils
{
    // A 2D affine map: (x, y) -> (m00 x + m01 y + m02, m10 x + m11 y + m12).
    public struct Matrix2x3
    {
        public float m00, m01, m02, m10, m11, m12;

        public static Vector2 operator *(Matrix2x3 m, Vector2 v)
        {
            return new Vector2(m.m00 * v.x + m.m01 * v.y + m.m02, m.m10 * v.x + m.m11 * v.y + m.m12);
        }
    }

    // The corners of a glyph quad in vertex order: top-left, top-right, bottom-right, bottom-left.
    public static readonly Vector2[] VerticePositions =
        { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };

    // The unit direction at angle degrees (0 points right).
    public static Vector2 RotationDir(float angle)
    {
        float rad = angle * Mathf.PI / 180f;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
    }

    // Maps a point of rect to gradient space: x runs 0..1 along dir, y 0..1 across it (bottom to top
    // when dir points right), both measured from the rect's centre.
    public static Matrix2x3 LocalPositionMatrix(Rect rect, Vector2 dir)
    {
        float cx = rect.x + rect.width * 0.5f, cy = rect.y + rect.height * 0.5f;
        return new Matrix2x3
        {
            m00 = dir.x / rect.width, m01 = dir.y / rect.width, m02 = 0.5f - (dir.x * cx + dir.y * cy) / rect.width,
            m10 = -dir.y / rect.height, m11 = dir.x / rect.height, m12 = 0.5f - (-dir.y * cx + dir.x * cy) / rect.height
        };
    }
}
