/*
 * Builds a controller with a placed player and checks what Start, Update, AllRecreateGround and
 * SetTexture leave behind. The checks cover chunk placement and scale, recentring only when the
 * player's nearest chunk changes, and repeatable rebuilds. They also cover roads flattened where
 * the road texture marks them and the shaded ground texture shown in the RawImage. The last test
 * drives RoadGenerateFilter directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TerrainControllerTests
{
    private static TerrainController Start(Vector3 playerPosition)
    {
        GameObject player = new GameObject();
        player.transform.position = playerPosition;
        TerrainController controller = Scene.CreateTerrainController(player);
        controller.gameObject.SendMessage("Start");
        return controller;
    }

    private static GameObject Chunk(TerrainController controller, int index)
    {
        return controller.transform.GetChild(index).gameObject;
    }

    private static float[] Heights(TerrainController controller)
    {
        return Enumerable.Range(0, 9).SelectMany(i => Chunk(controller, i).GetComponent<MeshFilter>().mesh.vertices).Select(v => v.y).ToArray();
    }

    [Fact]
    public void StartPlacesRaisedChunksAroundThePlayersChunk()
    {
        TerrainController controller = Start(new Vector3(20f, 0f, 0f));

        Assert.Equal(42, controller.Seed);
        Assert.Equal(50f, controller.HeightCoeff);
        Assert.Equal(9, controller.transform.childCount);
        for (int i = 0; i < 9; ++i)
        {
            Transform chunk = Chunk(controller, i).transform;
            // Player x 20 is 1.25 chunks, nearest chunk 1, so columns sit at x 0, 16, 32 and rows
            // at z -16, 0, 16, with children in row order. The scale is ChankScaleX, Height,
            // ChankScaleZ.
            Assert.Equal(new Vector3((i % 3) * 16f, 0f, (i / 3 - 1) * 16f), chunk.position);
            Assert.Equal(new Vector3(16f, 8f, 16f), chunk.localScale);
            Assert.Contains(chunk.gameObject.GetComponent<MeshFilter>().mesh.vertices, v => v.y != 0f);
        }
    }

    [Fact]
    public void UpdateFollowsThePlayersNearestChunkOnlyWhenItChanges()
    {
        TerrainController controller = Start(new Vector3());
        controller.Player.transform.position = new Vector3(-9f, 0f, -7f);
        controller.gameObject.SendMessage("Update");

        // (-9, -7) is (-0.5625, -0.4375) chunks: the expected centre (-1, 0) is the nearest chunk,
        // where flooring would give (-1, -1).
        Assert.Equal(-1, controller.CentorPos.x);
        Assert.Equal(0, controller.CentorPos.y);
        Assert.Equal(new Vector3(-32f, 0f, -16f), Chunk(controller, 0).transform.position);

        Mesh mesh = Chunk(controller, 0).GetComponent<MeshFilter>().mesh;
        Vector3[] marked = mesh.vertices;
        marked[0].y = 99f;
        mesh.vertices = marked;
        controller.Player.transform.position = new Vector3(-20f, 0f, 7f);
        controller.gameObject.SendMessage("Update");
        // (-20, 7) still has nearest chunk (-1, 0), so Update must not rebuild and the marked
        // vertex survives.
        Assert.Equal(99f, mesh.vertices[0].y);
    }

    [Fact]
    public void AllRecreateGroundRebuildsFromTheNewValues()
    {
        TerrainController controller = Start(new Vector3());
        float[] first = Heights(controller);

        controller.Seed = 43;
        controller.AllRecreateGround();
        float[] seeded = Heights(controller);
        Assert.NotEqual(first, seeded);

        controller.Persistance = 0.9f;
        controller.AllRecreateGround();
        float[] persisted = Heights(controller);
        Assert.NotEqual(seeded, persisted);

        controller.Octave = 1;
        controller.AllRecreateGround();
        Assert.NotEqual(persisted, Heights(controller));

        controller.Seed = 42;
        controller.Persistance = 0.5f;
        controller.Octave = 4;
        controller.AllRecreateGround();
        // Each setting change must alter some height, and restoring all three settings must
        // reproduce the first heights exactly.
        Assert.Equal(first, Heights(controller));
    }

    [Fact]
    public void RoadsAreFlattenedWhereTheRoadTextureShowsThem()
    {
        TerrainController controller = Start(new Vector3());
        float road = controller.RoadBaseHeight - 0.5f;
        road = controller.HeightCoeff * road * road * road;
        // Flat road height as derived here is 50 · (0.45 - 0.5)^3 · 8 = -0.05. It is compared with
        // == below, so the order of these float steps matters.
        road *= controller.Height;

        int flattenedCount = 0;
        for (int i = 0; i < 9; ++i)
        {
            Vector3[] vertices = Chunk(controller, i).GetComponent<MeshFilter>().mesh.vertices;
            Texture2D texture = Chunk(controller, i).GetComponent<MeshRenderer>().material.GetTexture("_RoadTex");
            for (int y = 0; y < 16; ++y)
            {
                for (int x = 0; x < 16; ++x)
                {
                    // Vertex (x, y) of the 17-wide grid is paired with road pixel (16x, 16y); the
                    // last row and column are not checked.
                    Color pixel = texture.GetPixel(x * 16, y * 16);
                    bool flattened = vertices[17 * y + x].y == road;
                    Assert.Equal(pixel.r >= 0.5f, flattened);
                    Assert.Equal(pixel.r, pixel.b);
                    flattenedCount += flattened ? 1 : 0;
                }
            }
        }
        Assert.True(flattenedCount > 0);
    }

    [Fact]
    public void GroundTextureIsShadedFromTheBaseColourAndShown()
    {
        TerrainController controller = Start(new Vector3());
        Texture2D texture = controller.GroundTexture;

        Assert.Equal(64, texture.width);
        Assert.Equal(32, texture.height);
        for (int y = 0; y < 32; ++y)
        {
            for (int x = 0; x < 64; ++x)
            {
                Color pixel = texture.GetPixel(x, y);
                // Red divided by 222/256 recovers the noise value; green and blue must then be
                // 184/256 and 135/256 of it, within one 1/256 step.
                float value = pixel.r * 256f / 222f;
                Assert.InRange(value, 0f, 1f);
                Assert.InRange(pixel.g * 256f, 184f * value - 1f, 184f * value + 1f);
                Assert.InRange(pixel.b * 256f, 135f * value - 1f, 135f * value + 1f);
            }
        }
        // Some pixel must differ from (0, 0), so the texture is not one flat colour.
        Assert.Contains(Enumerable.Range(0, 64 * 32), i => !texture.GetPixel(i % 64, i / 64).Equals(texture.GetPixel(0, 0)));

        controller.SetTexture();
        // SetTexture must hand the RawImage the same texture object, not a copy.
        Assert.Same(texture, controller.TextureImage.texture);
    }

    [Fact]
    public void RoadFilterIsOneOnTheRoadAndFallsToZeroAtItsRange()
    {
        Terrain.TerrainGenerator generator = new Terrain.TerrainGenerator();
        generator.AddGenerator(new Terrain.PerlinValueGenerator(1, 3, 0.5f));
        float height = generator.GetHeight(0.3f, 0.7f);
        Terrain.RoadGenerateFilter filter = new Terrain.RoadGenerateFilter(generator);
        filter.SetHeightRange(0.1f);

        filter.SetBaseHeight(height);
        // With one generator the height is that generator's value. A base on it gives 1, a base
        // 0.05 off with range 0.1 gives 0.5, and a base 0.3 off clamps to 0.
        Assert.Equal(1f, filter.GetHeight(0.3f, 0.7f), 4);
        filter.SetBaseHeight(height - 0.05f);
        Assert.Equal(0.5f, filter.GetHeight(0.3f, 0.7f), 4);
        filter.SetBaseHeight(height + 0.3f);
        Assert.Equal(0f, filter.GetHeight(0.3f, 0.7f));
    }
}
