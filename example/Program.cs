/*
 * Drives the terrain scripts by hand in place of Unity. It builds the controller scene, sends
 * Start, moves the player and sends Update, and prints each chunk's vertex count and height range
 * after both messages. It then counts road pixels over every chunk's road texture and checks that
 * the ground texture reaches the RawImage. Last, it builds one Perlin tile and one diamond-square
 * island.
 */
using System;
using System.Linq;
using UnityEngine;

// Plays the host's part: Unity would load the scene and call Awake, Start and Update.
GameObject player = new GameObject();
TerrainController controller = Scene.CreateTerrainController(player);
controller.gameObject.SendMessage("Start");
PrintChunks("after Start");

player.transform.position = new Vector3(40f, 0f, -9f);
// Update is sent only after the move, so the printout that follows shows whether the chunk centre
// followed the player.
controller.gameObject.SendMessage("Update");
PrintChunks("after the player moved to (40, -9)");

int roadPixels = 0;
for (int i = 0; i < controller.transform.childCount; ++i)
{
    Texture2D road = controller.transform.GetChild(i).gameObject.GetComponent<MeshRenderer>().material.GetTexture("_RoadTex");
    for (int y = 0; y < road.height; ++y)
    {
        for (int x = 0; x < road.width; ++x)
        {
            // A red value of 0.5 or more counts as road, the same threshold the controller tests
            // tie to flattened vertices.
            if (road.GetPixel(x, y).r >= 0.5f) ++roadPixels;
        }
    }
}
Console.WriteLine($"road texture pixels showing road: {roadPixels}");

controller.SetTexture();
Console.WriteLine($"ground texture {controller.GroundTexture.width} x {controller.GroundTexture.height}, shown in the RawImage: {controller.TextureImage.texture == controller.GroundTexture}");

PerlinNoiseTerrain tile = Scene.CreatePerlinNoiseTerrain(controller);
tile.gameObject.SendMessage("Start");
tile.CreateGrouned(1, 0);
PrintMesh("Perlin tile (1, 0)", tile.GetComponent<MeshFilter>().mesh);

TerrianGenerater island = Scene.CreateTerrianGenerater(9);
island.gameObject.SendMessage("Start");
PrintMesh("island", island.GetComponent<MeshFilter>().mesh);

void PrintChunks(string when)
{
    Console.WriteLine($"{when}: centre chunk ({controller.CentorPos.x}, {controller.CentorPos.y})");
    for (int i = 0; i < controller.transform.childCount; ++i)
    {
        Transform chunk = controller.transform.GetChild(i);
        PrintMesh($"  chunk at ({chunk.position.x}, {chunk.position.z})", chunk.gameObject.GetComponent<MeshFilter>().mesh);
    }
}

void PrintMesh(string name, Mesh mesh)
{
    Console.WriteLine($"{name}: {mesh.vertices.Length} vertices, heights {mesh.vertices.Min(v => v.y):0.###} to {mesh.vertices.Max(v => v.y):0.###}");
}
