/*
 * Builds a square height field with the diamond-square algorithm and returns it rescaled to 0..1.
 * A GenerateNoise overload stores size, featureRatio and type, and for map types also the random
 * offset range minR..maxR. Do then calls Initialize to zero the field and seed points by type.
 * Next it runs DiamondSquare with the step and the random scale halved on each pass, and it
 * finishes with SimplifyNoise. Sample and SetSample wrap coordinates with bit masks, so size is
 * expected to be a power of two, and neighbors past an edge come from the opposite side. All
 * working state lives in fields that each run rebuilds.
 */
using System;
using UnityEngine;

public class DiamondSquareNoise : MonoBehaviour
{
    int size;
    /// <summary>
    /// Number of seed spacings along one side. featureSize = size / featureRatio is both the seed
    /// spacing and the first diamond-square step.
    /// </summary>
    int featureRatio;
    /// <summary>
    /// Do resets this to 1 and Initialize seeds with it. The per-pass halving happens on a local
    /// copy in Do, so this field stays 1.
    /// </summary>
    double scale;
    int height;
    int width;
    int featureSize;
    int featureSizeX, featureSizeY;
    /// <summary>
    /// Row-major field of width * height entries, where index = x + y * width.
    /// </summary>
    double[] values;

    /// <summary>
    /// Random offset range for each square or diamond point, multiplied by the pass scale. The
    /// map-type GenerateNoise sets it for every type except RANDOM; the int overload leaves it as
    /// it is.
    /// </summary>
    public float minR;
    public float maxR;

    MapGenerationType type;

    /// <summary>
    /// Returns the array itself, not a copy. The next Initialize allocates a fresh array, so an
    /// earlier result is not changed by later runs.
    /// </summary>
    public double[] GetNoiseValues()
    {
        return values;
    }
    /// <summary>
    /// The bit mask equals modulo only for power-of-two sizes. For example, with width 8, x = -2
    /// gives -2 &amp; 7 = 6 and x = 9 gives 1.
    /// </summary>
    public double Sample(int x, int y)
    {
        return values[(x & width - 1) + (y & height-1) * width];
    }
    /// <summary>
    /// Uses the same wrapping as Sample, so a write past an edge lands on the opposite side.
    /// </summary>
    public void SetSample(int x, int y, double currentValue, bool debug=false)
    {
        var position = (x & width - 1) + (y & height - 1) * width;
        values[position] = currentValue;
        if (debug) Debug.Log(x + " " + y + " " + (currentValue));
    }
    public void Initialize()
    {
        // The field is always square: height and width both take size.
        height = size;
        width = size;
        values = new double[width * height];
        for (var i = 0; i < width * height; ++i)
        {
            values[i] = 0;
        }
        // For example, size 64 with featureRatio 8 gives featureSize 8, which is an 8 by 8 lattice
        // of seed points.
        featureSize = size / featureRatio;
        switch (type)
        {
            // With featureRatio 8 the lattice is 8 by 8. Only the 5 by 5 block at multiples 2
            // through 6 is raised; every other point stays 0.
            case MapGenerationType.PANGEA:
                for (var y = 0; y < height; y += featureSize)
                {
                    for (var x = 0; x < width; x += featureSize)
                    {
                        // Each raised point gets scale minus maxR * 2 * r, with r random in 0..0.4
                        // * |4 - row|. With scale 1 and maxR 0.4, row 4 is exactly 1, rows 3 and 5
                        // fall in 0.68..1, and rows 2 and 6 fall in 0.36..1.
                        if ((x == featureSize * 2 && y == featureSize * 2) 
                            || 
                            (x == featureSize * 2 && y == featureSize * 3)
                            ||
                            (x == featureSize * 2 && y == featureSize * 4)
                            ||
                            (x == featureSize * 2 && y == featureSize * 5)
                            ||
                            (x == featureSize * 2 && y == featureSize * 6)

                            || (x == featureSize * 3 && y == featureSize * 2)
                            || (x == featureSize * 3 && y == featureSize * 3)
                            || (x == featureSize * 3 && y == featureSize * 4)
                            || (x == featureSize * 3 && y == featureSize * 5)
                            || (x == featureSize * 3 && y == featureSize * 6)
                            || (x == featureSize * 4 && y == featureSize * 2)
                            || (x == featureSize * 4 && y == featureSize * 3)
                            || (x == featureSize * 4 && y == featureSize * 4)
                            || (x == featureSize * 4 && y == featureSize * 5)
                            || (x == featureSize * 4 && y == featureSize * 6)
                            || (x == featureSize * 5 && y == featureSize * 2)
                            || (x == featureSize * 5 && y == featureSize * 3)
                            || (x == featureSize * 5 && y == featureSize * 4)
                            || (x == featureSize * 5 && y == featureSize * 5)
                            || (x == featureSize * 5 && y == featureSize * 6)
                            || (x == featureSize * 6 && y == featureSize * 2)
                            || (x == featureSize * 6 && y == featureSize * 3)
                            || (x == featureSize * 6 && y == featureSize * 4)
                            || (x == featureSize * 6 && y == featureSize * 5)
                            || (x == featureSize * 6 && y == featureSize * 6)


                            )
                            SetSample(x, y, 1 * scale- Mathf.Abs(maxR*2f*(UnityEngine.Random.Range(0f, 0.4f * Mathf.Abs(4 - (y / featureSize) ) ) )));
                    }
                }
                break;
            // featureRatio 4 gives a 4 by 4 lattice. Columns 1 and 3 in rows 1 to 3 are set to
            // scale, making two vertical strips of three seeds.
            case MapGenerationType.CONTINENTS2:

                for (var y = 0; y < height; y += featureSize)
                {
                    for (var x = 0; x < width; x += featureSize)
                    {
                        if ( (x == featureSize && y == featureSize)
                            ||
                            (x == featureSize && y == featureSize * 2)
                            ||
                            (x == featureSize && y == featureSize * 3)
                            ||
                            (x == featureSize * 3 && y == featureSize )
                            ||
                            (x == featureSize * 3 && y == featureSize * 2)
                            ||
                            (x == featureSize * 3 && y == featureSize * 3)
                            )
                            SetSample(x, y, 1 * scale);
                    }
                }
                break;
            // Five seeds, each set to scale, at lattice points (2,1), (1,2), (1,3), (3,2) and
            // (3,3).
            case MapGenerationType.CONTINENTS3:
                for (var y = 0; y < height; y += featureSize)
                {
                    for (var x = 0; x < width; x += featureSize)
                    {
                        if (
                            (x == featureSize * 2 && y == featureSize)
                            ||
                            (x == featureSize && y == featureSize * 2)
                            ||
                            (x == featureSize && y == featureSize * 3)
                            ||
                            (x == featureSize * 3 && y == featureSize * 2)
                            ||
                            (x == featureSize * 3 && y == featureSize * 3)
                            )
                            SetSample(x, y, 1 * scale);
                    }
                }
                break;
            case MapGenerationType.ISLANDS:

                // sPerK is the number of lattice points, e.g. 64 for featureRatio 8; kPerWorld is
                // the number of cells, e.g. 4096 for size 64.
                int sPerK = (size / featureSize) * (size / featureSize);
                int kPerWorld = size * size;

                // Each of the four passes works from one quarter of the linear index range,
                // starting at min = kPerWorld / 4 * k.
                for (int k = 0; k < 4; k++)
                {

                    var min = (kPerWorld / 4) * k;
                    var kSample = sPerK / 4;
                    var ksams = new int[kSample];
                    // Candidates are kSample indices spaced featureSize apart from min. With size
                    // 64 these are min + 0, 8, ..., 120, and an index maps to x = index % size and
                    // y = index / size.
                    for (int i = 0; i < kSample; ++i)
                    {
                        ksams[i] = min + (i * featureSize);
                    }
                    ksams.Shuffle();

                    // Seeds (int)(kSample * 0.2), clamped to 1..kSample, of the reordered
                    // candidates with value 1. For kSample 16 that is 3 per quarter.
                    for (var i = 0; i < Mathf.Clamp((int)(kSample * 0.2f), 1, kSample); ++i)
                    {
                        SetSample(ksams[i] % size, ksams[i] / size, 1);
                    }
                }

                break;
            // Covers RANDOM and any other type: every lattice point gets a random value in
            // -scale..scale.
            default:
                for (var y = 0; y < height; y += featureSize)
                {
                    for (var x = 0; x < width; x += featureSize)
                    {
                        SetSample(x, y, UnityEngine.Random.Range(-1f, 1f) * scale);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Square step: averages the four diagonal corners half a step away and adds currentValue,
    /// wrapping through Sample at the edges.
    /// </summary>
    public void SampleSquare(int x, int y, int size, double currentValue)
    {
        var halfSize = size / 2;
        double a = Sample(x - halfSize, y - halfSize);
        double b = Sample(x + halfSize, y - halfSize);
        double c = Sample(x - halfSize, y + halfSize);
        double d = Sample(x + halfSize, y + halfSize);

        SetSample(x, y, ((a + b + c + d) / 4.0f) + currentValue);
    }
    /// <summary>
    /// Diamond step: averages the left, right, upper and lower neighbors half a step away and adds
    /// currentValue. A neighbor missing at an edge wraps to the other side.
    /// </summary>
    public void SampleDiamond(int x, int y, int size, double currentValue)
    {
        int halfSize = size / 2;
        double a = Sample(x - halfSize, y);
        double b = Sample(x + halfSize, y);
        double c = Sample(x, y - halfSize);
        double d = Sample(x, y + halfSize);

        SetSample(x, y, ((a + b + c + d) / 4.0f) + currentValue);
    }
    /// <summary>
    /// One refinement level. Each stepSize cell gets its center from the square pass, then its edge
    /// midpoints from the diamond pass, each offset by a random value in minR..maxR times scale.
    /// </summary>
    public void DiamondSquare(int stepSize, double scale)
    {
        int halfStep = stepSize / 2;
        // Starting at halfStep with the bound height + halfStep visits exactly one center per
        // cell, the same count as 0..height.
        for (int y = halfStep; y < height + halfStep; y += stepSize)
        {
            for (int x = halfStep; x < width + halfStep; x += stepSize)
            {
                SampleSquare(x, y, stepSize, UnityEngine.Random.Range(minR, maxR) * scale);
            }
        }
        // Runs after the square pass because each diamond point reads the two centers beside it.
        // Each corner writes the midpoints to its right and below, so with wrapping every edge
        // midpoint is set once.
        for (int y = 0; y < height; y += stepSize)
        {
            for (int x = 0; x < width; x += stepSize)
            {
                SampleDiamond(x + halfStep, y, stepSize, UnityEngine.Random.Range(minR, maxR) * scale);
                SampleDiamond(x, y + halfStep, stepSize, UnityEngine.Random.Range(minR, maxR) * scale);
            }
        }
    }

    /// <summary>
    /// Rescales in place to 0..1 with (v - min) / (max - min); e.g. min -0.5 and max 1.5 map 1 to
    /// 0.75. If all values are equal, the division is 0 / 0 and yields NaN.
    /// </summary>
    public void SimplifyNoise()
    {
        var min = float.PositiveInfinity;
        var max = float.NegativeInfinity;
        for (var y = 0; y < height; y++)
        {
            for (var x = 0; x < width; x++)
            {
                float val = (float)values[(x & width - 1) + (y & height - 1) * width];
                if (val < min) min = val;
                if (val > max) max = val;
            }
        }
        for (var y = 0; y < height; y++)
        {
            for (var x = 0; x < width; x++)
            {
                values[(x & width - 1) + (y & height - 1) * width] = (values[(x & width - 1) + (y & height - 1) * width] - min) / (max - min); ;
            }
        }
    }

    /// <summary>
    /// Sets featureRatio and the offset range for the map type, then runs Do. A type with no case
    /// here keeps the previous featureRatio, minR and maxR, and RANDOM keeps minR and maxR.
    /// </summary>
    public double[] GenerateNoise(int size, MapGenerationType type, int landC)
    {
        switch (type)
        {
            case MapGenerationType.RANDOM:
                featureRatio = 1;
                break;
            case MapGenerationType.PANGEA:
                featureRatio = 8;
                
                minR = -0.4f;
                maxR = 0.4f;
                
                break;
            case MapGenerationType.CONTINENTS2:
                minR = -0.5f;
                maxR = 0.3f;
                featureRatio = 4;
                break;
            case MapGenerationType.CONTINENTS3:
                minR = -0.5f;
                maxR = 0.3f;
                featureRatio = 4;
                break;
            case MapGenerationType.ISLANDS:
                featureRatio = 8;
                minR = 0.1f;
                // landC picks the offset range: 30 gives 0.1..1, 50 gives 0.1..0.5, and any other
                // value gives -0.3..0.2.
                if (landC == 30)
                {
                    maxR = 1f;
                }
                else if (landC == 50)
                {
                    maxR = 0.5f;
                }
                else
                {
                    minR = -0.3f;
                    maxR = 0.2f;
                }
                break;
        }
        this.size = size;
        this.type = type;
        return Do();
    }
    /// <summary>
    /// Feature ratios for GenerateNoise, powers of two; the value is the ratio.
    /// </summary>
    public enum Size
    {
        x1 = 1,
        x2 = 2,
        x4 = 4,
        x8 = 8,
        x16 = 16,
        x32 = 32
    }
    public double[] GenerateNoise(int size, Size featureRatio)
    {
        return GenerateNoise(size, (int)featureRatio);
    }
    /// <summary>
    /// Always seeds with RANDOM. featureRatio is capped at size / 2; e.g. size 64 with ratio 100
    /// becomes 32, giving featureSize 2 and a single refinement pass.
    /// </summary>
    public double[] GenerateNoise(int size, int featureRatio)
    {
        if (featureRatio > size / 2)
        {
            featureRatio = size / 2;
        }
        this.size = size;
        this.featureRatio = featureRatio;
        this.type = MapGenerationType.RANDOM;
        return Do();
    }
    /// <summary>
    /// Runs passes from featureSize down to step 2, halving step and scale each time. For example,
    /// featureSize 8 gives steps 8, 4 and 2 with scales 1, 0.5 and 0.25, followed by normalization.
    /// </summary>
    double[] Do()
    {
        this.scale = 1f;
        Initialize();
        var stepSize = featureSize;
        var scale = this.scale;
        while (stepSize > 1)
        {
            DiamondSquare(stepSize, scale);
            stepSize = stepSize / 2;
            scale /= 2d;
        }
        SimplifyNoise();
        return values;
    }
}
