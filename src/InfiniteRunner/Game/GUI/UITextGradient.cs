/*
 * A mesh effect that multiplies each vertex's existing colour by a two-colour gradient, whose
 * direction comes from m_angle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
    [AddComponentMenu("UI/Effects/Text Gradient")]
    public class UITextGradient : BaseMeshEffect
    {
        [Range(-180f, 180f)]
        public float m_angle = 0;

        public Color m_color1 = Color.white;
        public Color m_color2 = Color.white;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!enabled)
                return;

            var rect = graphic.rectTransform.rect;
            var dir = UIGradientUtils.RotationDir(m_angle);
            var localPositionMatrix = UIGradientUtils.LocalPositionMatrix(new Rect(0, 0, 1, 1), dir);

            var vertex = new UIVertex();
            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);
                // i % 4 selects one of four corner positions, so with text, where each glyph is a
                // four-vertex quad, the gradient repeats across every glyph. Lerp gives m_color1
                // at y = 1 and m_color2 at y = 0.
                var position = UIGradientUtils.VerticePositions[i % 4];
                var localPosition = localPositionMatrix * position;
                vertex.color *= Color.Lerp(m_color2, m_color1, localPosition.y);
                vh.SetUIVertex(vertex, i);
            }
        }
    }
}
