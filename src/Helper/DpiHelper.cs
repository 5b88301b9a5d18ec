/*
 * Scales device pixels to device-independent units by the visual's TransformFromDevice, using M11
 * for X and M22 for Y. Without a presentation source, pixels pass through unchanged.
 */
using System.Windows;
using System.Windows.Media;

namespace EvvaRo.Helper;

public static  class DpiHelper
{
    public static double TransformPixelsToDipsX(int pixels , Visual visual) {
        return PresentationSource.FromVisual(visual)?.CompositionTarget?.TransformFromDevice.M11 * pixels ?? pixels;
    }

    public static double TransformPixelsToDipsY(int pixels, Visual visual) {
        return PresentationSource.FromVisual(visual)?.CompositionTarget?.TransformFromDevice.M22 * pixels ?? pixels;
    }
}
