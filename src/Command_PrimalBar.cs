/*
 * Defines a command button that draws a horizontal charge bar along the bottom of the standard
 * gizmo. The base class draws the icon and label first, and the bar is laid over them. While
 * isActive is set, the bar is drawn full and pulses toward white. Otherwise its width follows
 * fill, clamped to 0..1.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace PrimalCombat
{
    public class Command_PrimalBar : Command_Action
    {
        // Fill de la barra entre 0 y 1
        public float fill = 0f;

        // Color de la fill bar
        public Color barColor = Color.red;

        // True cuando la barra esta en duracion activa — pulsa animado
        public bool isActive = false;

        private const float BarHeight = 7f;
        private const float BarPad    = 3f;

        public override GizmoResult GizmoOnGUI(Vector2 topLeft, float maxWidth, GizmoRenderParms parms)
        {
            GizmoResult result = base.GizmoOnGUI(topLeft, maxWidth, parms);

            float width   = GetWidth(maxWidth);
            // 75 is the standard gizmo height, so the bar sits against the button's bottom edge.
            Rect  bgRect  = new Rect(topLeft.x, topLeft.y, width, 75f);
            // The bar is inset 3 px on the sides and bottom and is 7 px tall. For a width of 75,
            // it starts at x + 3, is 69 wide, and spans y + 65 to y + 72.
            Rect  barRect = new Rect(bgRect.x + BarPad, bgRect.yMax - BarHeight - BarPad,
                                     bgRect.width - BarPad * 2f, BarHeight);

            // Fondo negro
            Widgets.DrawBoxSolid(barRect, new Color(0f, 0f, 0f, 0.6f));

            // Color de la barra con pulso sinusoidal cuando active == true
            Color drawColor = barColor;
            if (isActive)
            {
                // The sine at 4 rad/s repeats about every 1.57 s. Pulse runs 0..1, so the color
                // moves at most 40% toward white.
                float pulse = (Mathf.Sin(Time.realtimeSinceStartup * 4f) + 1f) * 0.5f;
                drawColor = Color.Lerp(barColor, Color.white, pulse * 0.4f);
            }

            // Example: with fill 0.5 and a bar width of 69, the filled part is 34.5 px. An
            // out-of-range fill is clamped first.
            float drawFill = isActive ? 1f : Mathf.Clamp01(fill);
            // Skips a zero-width draw when the bar is empty.
            if (drawFill > 0f)
            {
                // Barra horizontal (de izquierda a derecha)
                Widgets.DrawBoxSolid(new Rect(barRect.x, barRect.y, barRect.width * drawFill, barRect.height), drawColor);
            }

            return result;
        }
    }
}
