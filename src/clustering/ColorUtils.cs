/*
 * Turns a fraction into an opaque RGB color by using it as an HSV hue with fixed default
 * saturation and value.
 */
using Unity.Burst;
using Unity.Mathematics;
using static Unity.Mathematics.math;

namespace clustering
{
    [BurstCompile]
    public static class ColorUtils
    {
        public static float4 GetColorFromFraction(float fraction)
        {
            return new float4(HsvToRgb(fraction), 1f);
        }
        
        public static float3 HsvToRgb(float h, float s = 0.6f, float v = 1.0f)
        {
            float3 res = new float3(0, 0, 0);
            // The hue falls into one of six sectors f, at position g within that sector. For
            // example, h=0.25 gives f=1 and g=0.5, so case 1 returns (q,v,p) = (0.7,1,0.4).
            float f = floor(h * 6f);
            float g = h * 6f - f;
            float p = v * (1f - s);
            float q = v * (1f - g * s);
            float t = v * (1f - (1f - g) * s);

            // The modulo turns h=1 (f=6) back into case 0. A negative hue gives a negative
            // remainder, which matches no case, so black is returned.
            switch ((int)f % 6)
            {
                case 0:
                    res = new float3(v, t, p);
                    break;
                case 1:
                    res = new float3(q, v, p);
                    break;
                case 2:
                    res = new float3(p, v, t);
                    break;
                case 3:
                    res = new float3(p, q, v);
                    break;
                case 4:
                    res = new float3(t, p, v);
                    break;
                case 5:
                    res = new float3(v, p, q);
                    break;
            }

            return res;
        }
    }
}
