/*
 * Checks the island end to end and the creator's parts: size rounding, pinned cells surviving
 * Create, and how the Gaussian filter spreads one peak.
 */
using System.Linq;
using DiamondSquareAlgorithm;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

public class DiamondSquareTests
{
    [Fact]
    public void IslandIsNormalisedAndColouredByHeightBands()
    {
        TerrianGenerater island = Scene.CreateTerrianGenerater(9);
        island.gameObject.SendMessage("Start");
        Mesh mesh = island.GetComponent<MeshFilter>().mesh;

        // Heights must be normalised so that the highest vertex is exactly 1 and all lie in 0..1.
        Assert.Equal(81, mesh.vertices.Length);
        Assert.Equal(1f, mesh.vertices.Max(v => v.y));
        for (int i = 0; i < 81; ++i)
        {
            float height = mesh.vertices[i].y;
            Assert.InRange(height, 0f, 1f);
            // Top vertices must be white, and those below 0.08 pure blue at 180/255, to five
            // decimal places.
            if (height == 1f) Assert.Equal(new Color(1f, 1f, 1f), mesh.colors[i]);
            if (height < 0.08f) Assert.Equal(180f / 255f, mesh.colors[i].b, 5);
            if (height < 0.08f) Assert.Equal(0f, mesh.colors[i].r + mesh.colors[i].g);
        }
        Assert.Equal(IndexFormat.UInt16, mesh.indexFormat);

        TerrianGenerater large = Scene.CreateTerrianGenerater(257);
        large.gameObject.SendMessage("Start");
        mesh = large.GetComponent<MeshFilter>().mesh;
        // 66049 vertices exceed the 65535 that 16-bit indices can address, hence UInt32 here
        // against UInt16 for 81.
        Assert.Equal(66049, mesh.vertices.Length);
        Assert.Equal(IndexFormat.UInt32, mesh.indexFormat);
    }

    [Fact]
    public void SizeIsRoundedUpToADiamondSquareLength()
    {
        Assert.Equal(5, new DiamondSquareCreator(5).World.LengthX);
        Assert.Equal(9, new DiamondSquareCreator(6).World.LengthX);
        Assert.Equal(129, new DiamondSquareCreator(100).World.LengthY);
    }

    [Fact]
    public void CreateKeepsFixedPoints()
    {
        DiamondSquareCreator creator = new DiamondSquareCreator(17);
        creator.SetValue(8, 8, 1f);
        creator.SetValue(4, 12, -2f);
        creator.Create();

        Assert.Equal(1f, creator.World[8, 8]);
        Assert.Equal(-2f, creator.World[4, 12]);
        // (3, 5) is unpinned, so Create must have written noise there.
        Assert.NotEqual(0f, creator.World[3, 5]);
    }

    [Fact]
    public void GaussianFilterSpreadsALonePeak()
    {
        DiamondSquareCreator creator = new DiamondSquareCreator(9);
        creator.SetValue(4, 4, 1f);
        // sigma 0 returns early, leaving the peak and its zero neighbour untouched.
        creator.GaussianFilter(0f);
        Assert.Equal(1f, creator.World[4, 4]);
        Assert.Equal(0f, creator.World[5, 4]);
        creator.GaussianFilter(1f);

        float max, min;
        creator.GetMaxAndMin(out max, out min);
        Assert.Equal(creator.World[4, 4], max);
        Assert.InRange(max, 0.1f, 0.9f);
        // At sigma 1 the radius is 3, so cells farther than three from (4, 4), such as the
        // corners, get none of the peak and stay 0.
        Assert.Equal(0f, min);
        Assert.Equal(creator.World[3, 4], creator.World[5, 4]);
        Assert.True(creator.World[5, 4] > creator.World[6, 4] && creator.World[6, 4] > 0f);
    }
}
