/*
 * Tests the Perlin pieces: a stand-alone tile, a tile driven by a TerrainController, the texture
 * generator and the raw noise generator. Expected heights and colours are recomputed with a fresh
 * PerlinNoiseGenerator of the same size and seed. This pins down how each caller maps grid
 * positions to noise coordinates.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PerlinNoiseTests
{
    [Fact]
    public void TileAloneIsRaisedFromTheNoiseAndMeetsItsNeighbour()
    {
        PerlinNoiseTerrain tile = Scene.CreatePerlinNoiseTerrain(null);
        tile.gameObject.SendMessage("Start");
        Mesh mesh = tile.GetComponent<MeshFilter>().mesh;
        Assert.Equal(81, mesh.vertices.Length);
        // Without a controller, Start builds a flat grid one larger than SizeX by SizeY; heights
        // arrive only with CreateGrouned.
        Assert.All(mesh.vertices, v => Assert.Equal(0f, v.y));

        tile.CreateGrouned(0, 0);
        Vector3[] first = mesh.vertices;
        tile.CreateGrouned(1, 0);
        PerlinNoise.PerlinNoiseGenerator noise = new PerlinNoise.PerlinNoiseGenerator(8, 8, 7);
        for (int y = 0; y < 9; ++y)
        {
            for (int x = 0; x < 9; ++x)
            {
                // Tile (1, 0) samples x + 8, one SizeX further along, so its first column must
                // match the last column of tile (0, 0).
                Assert.Equal(noise.GetValueOctave(x + 8, y, 3, 0.5f), mesh.vertices[y * 9 + x].y);
            }
            Assert.Equal(first[y * 9 + 8].y, mesh.vertices[y * 9].y);
        }

        Vector3[] marked = mesh.vertices;
        marked[0].y = 99f;
        mesh.vertices = marked;
        tile.CreateGrouned(1, 0);
        // Rebuilding the same tile keeps the marked 99, so a repeat CreateGrouned with unchanged
        // indices leaves the mesh as it is.
        Assert.Equal(99f, mesh.vertices[0].y);
    }

    [Fact]
    public void TileDrivenByAControllerTakesItsSettingsAndGroundTexture()
    {
        TerrainController controller = Scene.CreateTerrainController(new GameObject());
        controller.gameObject.SendMessage("Start");
        PerlinNoiseTerrain tile = Scene.CreatePerlinNoiseTerrain(controller);
        tile.gameObject.SendMessage("Start");
        tile.CreateGrouned(0, 1);

        Vector3[] vertices = tile.GetComponent<MeshFilter>().mesh.vertices;
        // With a controller the tile uses VertexNumX and VertexNumY (16), giving 17 x 17 vertices,
        // and tile (0, 1) samples y + 16.
        Assert.Equal(17 * 17, vertices.Length);
        PerlinNoise.PerlinNoiseGenerator noise = new PerlinNoise.PerlinNoiseGenerator(controller.VertexNumX, controller.VertexNumY, controller.Seed);
        for (int y = 0; y < 17; ++y)
        {
            for (int x = 0; x < 17; ++x)
            {
                float value = noise.GetValueOctave(x, y + 16, controller.Octave, controller.Persistance);
                // Height is (v - 0.5)^2 · v · HeightCoeff, to five decimals: v = 0.7 gives 0.04 ·
                // 0.7 · 50 = 1.4.
                Assert.Equal((value - 0.5f) * (value - 0.5f) * value * controller.HeightCoeff, vertices[y * 17 + x].y, 5);
            }
        }
        // The tile's material must hold the controller's own ground texture object as
        // _DetailAlbedoMap.
        Assert.Same(controller.GroundTexture, tile.GetComponent<MeshRenderer>().material.GetTexture("_DetailAlbedoMap"));
    }

    [Fact]
    public void TextureGeneratorScalesTheBaseColourByTheSeededNoise()
    {
        Texture.TextureGenerator[] generators = { new Texture.TextureGenerator(12, 10), new Texture.TextureGenerator(12, 10) };
        foreach (Texture.TextureGenerator generator in generators)
        {
            generator.Octave = 3;
            generator.Persistance = 0.5f;
            generator.SetBaseColor(200, 100, 50);
            generator.SetSeed(5);
        }
        Texture.Color[,] colors = generators[0].Create();
        // Two identically set generators must agree, so Create depends only on its size, settings
        // and seed.
        Texture.Color[,] others = generators[1].Create();

        Assert.Equal(12, colors.GetLength(0));
        Assert.Equal(10, colors.GetLength(1));
        PerlinNoise.PerlinNoiseGenerator noise = new PerlinNoise.PerlinNoiseGenerator(12, 10, 5);
        for (int y = 0; y < 10; ++y)
        {
            for (int x = 0; x < 12; ++x)
            {
                float value = noise.GetValueOctave(x, y, 0f, 0f, 3, 0.5f);
                Texture.Color color = colors[x, y];
                // Each channel is the base value times the noise, cut toward zero by the int cast:
                // 0.6 gives (120, 60, 30).
                Assert.Equal(((int)(200 * value), (int)(100 * value), (int)(50 * value)), (color.R, color.G, color.B));
                Assert.Equal((color.R, color.G, color.B), (others[x, y].R, others[x, y].G, others[x, y].B));
            }
        }
    }

    [Fact]
    public void NoiseStaysWithinZeroToOneVariesAndFollowsTheSeed()
    {
        PerlinNoise.PerlinNoiseGenerator noise = new PerlinNoise.PerlinNoiseGenerator(4, 4, 1);
        PerlinNoise.PerlinNoiseGenerator reseeded = new PerlinNoise.PerlinNoiseGenerator(4, 4, 1);
        reseeded.SetSeed(2);
        PerlinNoise.PerlinNoiseGenerator other = new PerlinNoise.PerlinNoiseGenerator(4, 4, 2);

        // Sample points span negative and positive coordinates, so negative cells and their & 255
        // wrap are exercised.
        float[] values = Enumerable.Range(-50, 100).Select(i => noise.GetValueOctave(i * 0.37f, i * -0.61f, 4, 0.5f)).ToArray();
        float[] otherValues = Enumerable.Range(-50, 100).Select(i => other.GetValueOctave(i * 0.37f, i * -0.61f, 4, 0.5f)).ToArray();
        Assert.All(values, v => Assert.InRange(v, 0f, 1f));
        Assert.True(values.Max() - values.Min() > 0.2f);
        Assert.NotEqual(values, otherValues);
        // A reseeded generator must match one built with that seed, so SetSeed replaces the whole
        // table.
        Assert.Equal(otherValues, Enumerable.Range(-50, 100).Select(i => reseeded.GetValueOctave(i * 0.37f, i * -0.61f, 4, 0.5f)));
    }
}
