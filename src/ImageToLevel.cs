/*
 * Cuts one picture into a 6 by 5 grid of levels and writes each as a JSON text file of tile codes.
 * Generate crops each cell, passes it to TextureScale.Point with 20 by 20, and rounds every
 * channel to 0 or 1. TextureToTileData then takes the darkest rounded colour and places a 2 by 2
 * tile wherever that colour starts an uncovered block, repeating the tile list once per floor. The
 * callback runs after all thirty files are written.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public static class ImageToLevel  {

    static int FLOOR_COUNT = 5;
	static int LEVEL_SIZE = 10;
	static int DIVIDE_X_COUNT = 6;
	static int DIVIDE_Y_COUNT = 5;
	
	static Color BG_COLOR = (Color)new Color32(237, 228, 200, 255);

	
	/// <summary>
	/// Cells are numbered from the top-left, and y 0 is the top strip because texture rows count
	/// from the bottom. For a 600 by 500 image each cell is 100 by 100, and cell x 2, y 1 reads
	/// from (200, 300) and is written as 8.txt. Pixels left over by the integer division on the
	/// right and at the bottom are skipped.
	/// </summary>
	public static void Generate(Texture2D wholeImage, string packName, int floorCount, System.Action callback = null)
	{
        int levelWidth = wholeImage.width / DIVIDE_X_COUNT;
        int levelHeight = wholeImage.height / DIVIDE_Y_COUNT;

        // Output goes under Application.dataPath in a folder per data postfix and pack name,
        // created if missing; files of the same name are overwritten.
        string splitFolderPath = Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/split/" + packName;
        if(!Directory.Exists(splitFolderPath))
        {
            Directory.CreateDirectory(splitFolderPath);
        }

        for (int y = 0; y < DIVIDE_Y_COUNT; y++ )
        {
            for (int x = 0; x < DIVIDE_X_COUNT; x ++)
            {
                int posX = (x) * levelWidth;
                int posY = wholeImage.height - (y + 1) * levelHeight;

                Color[] pixels = wholeImage.GetPixels(posX, posY, levelWidth, levelHeight);
                Texture2D levelTexture = new Texture2D(levelWidth, levelHeight);
                levelTexture.filterMode = FilterMode.Point;
                levelTexture.wrapMode = TextureWrapMode.Clamp;
                
                levelTexture.SetPixels(pixels);

                TextureScale.Point(levelTexture, 20, 20);
                
                levelTexture = NormalizeColor(levelTexture);

                List<string> tiles = TextureToTileData(levelTexture, floorCount);

                var levelData = new Dictionary<string, object>
                {
                    {"index", 0},
                    {"time", 0},
                    {"tiles", tiles},
                };

                string jsonText = JsonFx.Json.JsonWriter.Serialize(levelData);

                string levelFilePath = splitFolderPath + "/" + (x + y * DIVIDE_X_COUNT) + ".txt";

                File.WriteAllText(levelFilePath, jsonText);
            }
        }
        
        if(callback != null)
        {
            callback();
        }
	}

	/// <summary>
	/// Copies a sprite's region out of its atlas texture. Bounds come from the sprite's UVs scaled
	/// by the texture size; the read starts at startY - widthY, the lower y, and spans widthY rows
	/// upward. Apply uploads the pixels before returning.
	/// </summary>
	private static Texture2D tk2dSpriteToTexture2D (tk2dBaseSprite sprite)
	{
		Texture2D t = (Texture2D)(sprite.GetCurrentSpriteDef().material.mainTexture);
		Vector2[] uvs = sprite.GetCurrentSpriteDef().uvs;
		float startX = t.width * uvs[0].x;
		float startY = t.height * uvs[2].y;
		float EndX = t.width * uvs[1].x;
		float EndY = t.height * uvs[0].y;
		float widthX = EndX - startX;
		float widthY = -(EndY - startY); // Y IS INVERTED
        
        int intStartX = Mathf.RoundToInt(startX);
        int intStartY = Mathf.RoundToInt(startY);
        int intCountX = Mathf.RoundToInt(widthX);
        int intCountY = Mathf.RoundToInt(widthY);

		Color[] C = t.GetPixels(intStartX, Mathf.RoundToInt(startY-widthY), intCountX, intCountY );

		Texture2D tNew = new Texture2D(intCountX, intCountY);
		tNew.filterMode = FilterMode.Bilinear;
		tNew.wrapMode = TextureWrapMode.Clamp;
		tNew.SetPixels(C);
		tNew.Apply();
		return tNew;
    }
    /// <summary>
    /// Returns null when the file does not exist; LoadImage replaces the 2 by 2 placeholder size
    /// with the image's own.
    /// </summary>
    public static Texture2D ImageToTexture2D(string imgPath)
    {
        Texture2D result = null;
        if (File.Exists(imgPath))
        {
            byte[] fileData = File.ReadAllBytes(imgPath);
            result = new Texture2D(2, 2);
            result.LoadImage(fileData);
        }
        return result;
    }

    /// <summary>
    /// With channels rounded to 0 or 1, the darkest colour is the one with the lowest channel sum,
    /// starting from white, so an all-white image makes white the tile colour. Pixels are scanned
    /// from the bottom row up, left to right, and a matching pixel becomes a tile root unless it
    /// lies in the 2 by 2 block of an earlier root.
    /// </summary>
    private static List<string> TextureToTileData(Texture2D texture, int floorCount)
    {
        Color[] colors = texture.GetPixels();

        //find darkest color
        Color backColor = Color.white;
        List<Color> normalizedColors = new List<Color>();
        foreach(Color color in colors)
        {
            Color normalized = new Color(Mathf.Round(color.r), Mathf.Round(color.g), Mathf.Round(color.b), 1);

            if(normalizedColors.Contains( normalized))
                continue;

            normalizedColors.Add(normalized);

            if(normalized.r + normalized.g + normalized.b < backColor.r + backColor.g + backColor.b)
            {
                backColor = normalized;
            }

        }
        
        //find tile root location, (x,y) of tile are the leftbottom of tile rep
        List<Vector2> tiles = new List<Vector2>();

        for(int y = 0; y < texture.height; y++)
        {
            for (int x = 0; x < texture.width; x++)
            {
                Color pix = texture.GetPixel(x, y);

                if (pix == backColor)
                {
                    if (IsContainLocation(tiles, x, y))
                        continue;

                    tiles.Add(new Vector2(x, y));
                }
            }
        }

        // upper floor - higher layer number
        List<string> tileDatas = new List<string>();

        for (int layer = 0; layer < floorCount; layer++)
        {
            /*
             * context.build01x - build : position of build map 
             * 00 : x index
             * 00 : y index
             * 00 : layer index
             */
            foreach (Vector2 tile in tiles)
            {
                // Code is 0, x, y and layer, two digits each: a root at (4, 2) on layer 1 gives
                // "00040201".
                tileDatas.Add(string.Format("{0:d2}{1:d2}{2:d2}{3:d2}", 0, (int)(tile.x), (int)(tile.y), layer));
            }
        }

        return tileDatas;
    }

    /// <summary>
    /// True when (w, h) equals a stored root or lies one step right, up, or both from it, that is
    /// inside the root's 2 by 2 block; with root (4, 2), pixels (5, 2), (4, 3) and (5, 3) are
    /// skipped.
    /// </summary>
    private static bool IsContainLocation(List<Vector2> target, int w, int h)
    {
        bool result = false;

        foreach (Vector2 v2 in target)
        {
            int curX = (int)(v2.x);
            int curY = (int)(v2.y);
            if (curX == w && curY == h)
            {
                result = true;
                break;
            }
            if (curX + 1 == w && curY == h)
            {
                result = true;
                break;
            }
            if (curX == w && curY + 1 == h)
            {
                result = true;
                break;
            }
            if (curX + 1 == w && curY + 1 == h)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Rounding values in 0..1 leaves each channel at 0 or 1 and alpha is forced to 1, so at most
    /// eight colours remain.
    /// </summary>
    private static Texture2D NormalizeColor(Texture2D texture)
    {
        Color[] colors = texture.GetPixels();
        Color[] normalized = new Color[colors.Length];

        for (int i = 0; i < colors.Length; i++)
        {
            Color color = colors[i];
            Color result = new Color(Mathf.Round(color.r), Mathf.Round(color.g), Mathf.Round(color.b), 1);

            normalized[i] = result;
        }

        Texture2D texNormalized = new Texture2D(texture.width, texture.height);
        texNormalized.filterMode = FilterMode.Bilinear;
        texNormalized.wrapMode = TextureWrapMode.Clamp;
        texNormalized.SetPixels(normalized);

        return texNormalized;
    }
}
