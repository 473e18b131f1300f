/*
 * Blends two colors in CIELAB space instead of RGB: LerpLab converts both endpoints with
 * RGB_to_Lab_f, blends L, a and b linearly by the clamped factor, then converts back with
 * Lab_to_RGB_f. Lab_to_RGB_f undoes the forward steps in reverse order. Alpha is blended directly.
 */
using UnityEngine;

//http://answers.unity3d.com/questions/498472/linear-interpolation-from-rgb-to-lab.html
public static class AdvancedColor
{
    //L - Luminosity
    //a - Redness
    //b - Blueness
    static void RGB_to_Lab_f(Color c, out float _L, out float _a, out float _b)
    {
        float r, g, b, X, Y, Z, fx, fy, fz;

        // Undoes the sRGB gamma curve. Channels at or below the threshold take the linear branch,
        // so zero or negative input never reaches Pow.
        r = c.r > 0.04045f ? Mathf.Pow((c.r + 0.055f) / 1.055f, 2.4f) : c.r / 12.92f;
        g = c.g > 0.04045f ? Mathf.Pow((c.g + 0.055f) / 1.055f, 2.4f) : c.g / 12.92f;
        b = c.b > 0.04045f ? Mathf.Pow((c.b + 0.055f) / 1.055f, 2.4f) : c.b / 12.92f;

        // Dividing by the reference white makes white come out at about 1 on each axis. For r = g
        // = b = 1, Y is exactly 1, so L = 116 - 16 = 100.
        X = (r * 0.4124f + g * 0.3576f + b * 0.1805f) / 0.95047f;
        Y = (r * 0.2126f + g * 0.7152f + b * 0.0722f) / 1.00000f;
        Z = (r * 0.0193f + g * 0.1192f + b * 0.9505f) / 1.08883f;

        fx = X > 0.008856f ? Mathf.Pow(X, 0.33333334f) : 7.787f * X + 0.1379f;
        fy = Y > 0.008856f ? Mathf.Pow(Y, 0.33333334f) : 7.787f * Y + 0.1379f;
        fz = Z > 0.008856f ? Mathf.Pow(Z, 0.33333334f) : 7.787f * Z + 0.1379f;

        _L = 116f * fy - 16f;
        _a = 500f * (fx - fy);
        _b = 200f * (fy - fz);
    }
    static void Lab_to_RGB_f(float _L, float _a, float _b, out float _R, out float _G, out float _B)
    {
        float X, Y, Z, fx, fy, fz, r, g, b;

        fy = (_L + 16f) / 116f;
        fx = _a / 500f + fy;
        fz = fy - _b / 200f;

        // Cubing reverses the forward cube root, with the same linear branch for small values. The
        // reference white is multiplied back in on the next lines.
        X = fx * fx * fx > 0.008856f ? fx * fx * fx : (fx - 0.1379f) / 7.787f;
        Y = fy * fy * fy > 0.008856f ? fy * fy * fy : (fy - 0.1379f) / 7.787f;
        Z = fz * fz * fz > 0.008856f ? fz * fz * fz : (fz - 0.1379f) / 7.787f;

        X *= 0.95047f;
        Y *= 1.00000f;
        Z *= 1.08883f;

        r = X * 3.2406f + Y * -1.5372f + Z * -0.4986f;
        g = X * -0.9689f + Y * 1.8758f + Z * 0.0415f;
        b = X * 0.0557f + Y * -0.2040f + Z * 1.0570f;

        // 0.4166 is close to 1/2.4. Results are not clamped, so a blend outside the sRGB range can
        // give channels below 0 or above 1.
        _R = r > 0.0031308f ? 1.055f * Mathf.Pow(r, 0.4166f) - 0.055f : 12.92f * r;
        _G = g > 0.0031308f ? 1.055f * Mathf.Pow(g, 0.4166f) - 0.055f : 12.92f * g;
        _B = b > 0.0031308f ? 1.055f * Mathf.Pow(b, 0.4166f) - 0.055f : 12.92f * b;
    }

    public static Color LerpLab(Color a, Color b, float _factor)
    {
        // A factor of 1.5 becomes 1 and returns b after the round trip.
        float clampedFactor = Mathf.Clamp01(_factor);

        float L0, a0, b0, L1, a1, b1, Lf, af, bf, R, G, B;

        RGB_to_Lab_f(a, out L0, out a0, out b0);
        RGB_to_Lab_f(b, out L1, out a1, out b1);

        Lf = L0 + (L1 - L0) * clampedFactor;
        af = a0 + (a1 - a0) * clampedFactor;
        bf = b0 + (b1 - b0) * clampedFactor;

        float af2 = a.a + (b.a - a.a) * clampedFactor;

        Lab_to_RGB_f(Lf, af, bf, out R, out G, out B);

        return new Color(R, G, B, af2);
    }
}
